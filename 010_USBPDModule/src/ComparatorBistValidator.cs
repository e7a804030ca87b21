using SelvaDex;
using NorveVo.AMS_validation;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TestCaseHelper;

namespace USB_PDModule
{
    /// <summary>
    /// Validator for the BIST carrier captured through the fixture comparator.
    ///
    /// The comparator output arrives in the HSADC data store as 16-bit words, one bit per
    /// comparator sample. The validator:
    ///  1. Collects the comparator chunks (words that are all zeros or all ones) and partitions
    ///     them at timestamp discontinuities.
    ///  2. Selects the partition that belongs to the current test condition.
    ///  3. Builds runs of identical level, measures the BMC half period and decodes the carrier
    ///     bits, choosing the longest valid segment as the carrier.
    ///  4. Checks the carrier duration, the average bit rate and the bit rate drift.
    /// </summary>
    public class ComparatorBistValidator
    {
        /// <summary>Period of one comparator sample.</summary>
        public const double SAMPLE_INTERVAL_SEC = 1.0 / 100000000;   // 10 ns

        /// <summary>A run must be at least this many samples to count in the half-period histogram.</summary>
        private const int MIN_SYMBOL_SAMPLES = 20;

        /// <summary>Allowed deviation when identifying half-period and two-half-period runs.</summary>
        private const double PERIOD_TOLERANCE = 0.25;

        /// <summary>Minimum carrier bits required before declaring a carrier present.</summary>
        private const int MIN_BITS_REQUIRED = 128;

        /// <summary>A segment shorter than this is not taken as the carrier.</summary>
        private const double CARRIER_MIN_SELECT_SEC = 0.01;

        /// <summary>Number of carrier bits used for the average bit rate.</summary>
        private const int FBITRATE_BIT_LIMIT = 2650;

        /// <summary>Upper bound on the bit positions used for the drift measurement.</summary>
        private const int PBITRATE_BIT_LIMIT = 1000;

        /// <summary>Bit intervals per drift measurement window.</summary>
        private const int PBITRATE_WINDOW_BITS = 32;

        /// <summary>Bit intervals per worst-case measurement window.</summary>
        private const int CTS_WINDOW_BITS = 32;

        /// <summary>Step in bits between consecutive worst-case windows.</summary>
        private const int CTS_STEP_BITS = 4;

        /// <summary>Maximum number of worst-case windows evaluated.</summary>
        private const int CTS_WINDOW_COUNT = 256;

        /// <summary>
        /// Minimum share of a chunk's words that must be all zeros or all ones for the chunk to
        /// be taken as comparator data.
        /// </summary>
        private const double BINARY_WORD_SHARE_MIN = 0.50;

        /// <summary>
        /// Allowed relative disagreement between the comparator carrier duration and the
        /// CC-line BIST message duration before the disagreement is logged.
        /// </summary>
        private const double DURATION_CROSSCHECK_TOLERANCE = 0.10;

        private readonly USBPDTestEngine m_TestEngine;

        public long TotalSamples { get; private set; }
        public int TotalRuns { get; private set; }
        public int HalfPeriodSamples { get; private set; }
        public int CarrierBitCount { get; private set; }
        public double CarrierDurationSec { get; private set; }
        public double CcLineCarrierDurationSec { get; private set; }
        /// <summary>
        /// Average bit rate in bits per second over the first FBITRATE_BIT_LIMIT bits, plus the
        /// 66..96 reference window. Stays 0 when the carrier is not found.
        /// </summary>
        public double MeasuredBitRate { get; private set; }
        public double CtsWorstCaseBitRateMin { get; private set; }
        public double CtsWorstCaseBitRateMax { get; private set; }
        /// <summary>
        /// Mean rate in bits per second over the bit intervals ending at bits 31..63. Every drift
        /// percentage is measured against it.
        /// </summary>
        public double ReferenceBitRate { get; private set; }
        /// <summary>
        /// Mean absolute drift in percent from ReferenceBitRate across the moving-average windows.
        /// This is the value tested by P_BitRate.
        /// </summary>
        public double MeasuredDriftPercent { get; private set; }
        /// <summary>Highest absolute drift across the worst-case windows (percent).</summary>
        public double CtsWorstCaseDriftPercent { get; private set; }
        public int ComparatorChunkCount { get; private set; }
        public int ForeignChunkCount { get; private set; }
        /// <summary>
        /// Most common positive timestamp delta between consecutive comparator chunks, in timestamp
        /// ticks. It is 0 when no such delta was seen, and a 0 turns off gap detection.
        /// </summary>
        public int TicksPerChunk { get; private set; }
        public int TimestampGapCount { get; private set; }
        /// <summary>
        /// Estimated number of samples lost across timestamp gaps. The cursor in BuildRuns advances
        /// by this count, so run start times keep their place after a gap.
        /// </summary>
        public long MissingSampleCount { get; private set; }
        /// <summary>
        /// Start tick of this condition's BIST response on the CC line. It is set by
        /// ValidateProtocol, so ValidateProtocol must run before Validate when there is more than
        /// one condition.
        /// </summary>
        public long ConditionStartTicks { get; private set; }

        /// <summary>Number of comparator captures the capture was partitioned into.</summary>
        public int PartitionCount { get; private set; }
        /// <summary>
        /// Stays -1 until SelectPartition picks a partition, so -1 in a log means no capture was
        /// matched.
        /// </summary>
        public int SelectedPartitionIndex { get; private set; }

        /// <summary>
        /// Each of the five results starts as Incomplete, so a check that never runs is reported as
        /// Incomplete rather than passed.
        /// </summary>
        public AppFrameWork.TestResult ProtocolResponseResult = TestResult.Incomplete;
        public AppFrameWork.TestResult BistPatternResult = TestResult.Incomplete;
        public AppFrameWork.TestResult FBitRateResult = TestResult.Incomplete;
        public string ProtocolResponseDesc = "";
        public string BistPatternDesc = "";
        public string FBitRateDesc = "";

        public AppFrameWork.TestResult PBitRateResult = TestResult.Incomplete;
        public string PBitRateDesc = "";

        public AppFrameWork.TestResult TBistContModeResult = TestResult.Incomplete;
        public string TBistContModeDesc = "";

        public ComparatorBistValidator()
        {
            m_TestEngine = new USBPDTestEngine(AppFrameWork.FWAppObj.FWHost, false);
            // -1 marks that no partition has been selected yet.
            SelectedPartitionIndex = -1;
        }

        /// <summary>
        /// Validate the BIST carrier from the comparator capture, taken from the given chunks
        /// or, when none are given, from the host HSADC data store.
        /// </summary>
        public bool Validate(int conditionCount = 1, List<RTDataChunk> chunks = null)
        {
            try
            {
                // Step 1: Extract the comparator chunks from the host HSADC data store.
                var capture = CollectComparatorChunks(chunks);
                if (capture.Count == 0)
                {
                    SetBitRateIncomplete("No comparator data captured. Check that the HSADC " +
                        "comparator channel is enabled (cmpDataEn) and re-run the test case.");
                    return false;
                }

                // Step 2: Partition at timestamp discontinuities.
                var partitions = PartitionCaptures(capture);
                PartitionCount = partitions.Count;

                // Step 3: Select the capture owned by this test condition.
                var carrierCapture = SelectPartition(partitions, conditionCount);
                if (carrierCapture == null)
                {
                    SetBitRateIncomplete(DescribeMissingPartition(conditionCount));
                    return false;
                }

                // Step 4: Expand the captured words into runs of identical level.
                var runs = BuildRuns(carrierCapture);
                TotalRuns = runs.Count;
                // Fewer than 4 runs cannot make even two bits, and a flat line gives exactly one
                // run.
                if (runs.Count < 4)
                {
                    SetBitRateIncomplete("The comparator capture holds no transitions. " +
                        "Check the CC line connection and re-run the test case.");
                    return false;
                }

                // Step 5: Measure the BMC half period and decode the carrier.
                HalfPeriodSamples = MeasureHalfPeriod(runs);
                // Zero means no run reached MIN_SYMBOL_SAMPLES, so no half period can be taken
                // from the histogram.
                if (HalfPeriodSamples <= 0)
                {
                    SetBitRateIncomplete("Unable to determine the BMC half period from " +
                        "the comparator capture. Please report this issue to Contoso support with the test data.");
                    return false;
                }

                var carrierBits = ExtractCarrierBits(runs, HalfPeriodSamples);
                // The log is written before the carrier check, so the chunk, run and gap counts
                // are recorded even when no carrier is found.
                LogDiagnostics();

                if (carrierBits == null || carrierBits.Count < MIN_BITS_REQUIRED)
                {
                    SetBitRateIncomplete(DescribeMissingCarrier(carrierBits == null ? 0 : carrierBits.Count));
                    return false;
                }

                CarrierBitCount = carrierBits.Count;
                // CarrierDurationSec must be set here, before ValidateTBistContMode, which reads
                // it.
                CarrierDurationSec = MeasurePatternDuration(carrierBits);

                // The duration, average rate and drift checks are independent of one another.
                // LogCtsWorstCase runs last because its log line reports MeasuredBitRate.
                ValidateTBistContMode();
                ValidateFBitRate(carrierBits);
                ValidatePBitRate(carrierBits);
                LogCtsWorstCase(carrierBits);

                return true;
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    MethodBase.GetCurrentMethod().Name, ex);
                SetBitRateIncomplete("Error while validating the comparator capture. " +
                    "Please report this issue to Contoso support with the test data.");
                return false;
            }
        }

        /// <summary>
        /// Validate the BIST request, its GoodCRC and the UUT's BIST response in the captured
        /// PD messages, starting at bistStartIndex.
        /// </summary>
        public void ValidateProtocol(List<SelvaDex.PDMessage> msgList, int bistStartIndex)
        {
            try
            {
                if (msgList == null || msgList.Count == 0)
                {
                    this.ProtocolResponseResult = TestResult.Incomplete;
                    this.ProtocolResponseDesc = "No PD messages were captured on the CC line. Please run the test case again.";
                    this.BistPatternResult = TestResult.Incomplete;
                    this.BistPatternDesc = this.ProtocolResponseDesc;
                    return;
                }

                // An index of 0, a negative index or one past the end makes the scan start from
                // the first message.
                int start = (bistStartIndex > 0 && bistStartIndex < msgList.Count) ? bistStartIndex : 0;

                SelvaDex.PDMessage bistRequest = null;
                SelvaDex.PDMessage bistResponse = null;
                for (int i = start; i < msgList.Count; i++)
                {
                    SelvaDex.PDMessage message = msgList[i];
                    if (message == null)
                    {
                        continue;
                    }
                    // The UUT response is told apart by its secondary type and is checked first,
                    // so a message with both types is taken as the response. Only the first of
                    // each kind is kept.
                    if (message.msgTypeSec == SelvaDex.MsgTypeSec.BIST)
                    {
                        if (bistResponse == null) bistResponse = message;
                    }
                    else if (message.msgType == SelvaDex.MsgType.BIST)
                    {
                        if (bistRequest == null) bistRequest = message;
                    }
                }

                // The same start index is passed to the GoodCRC search, so the search covers the
                // same message window as this scan.
                this.ValidateProtocolResponse(msgList, bistRequest, start);
                this.ValidateBistPattern(bistResponse);
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error,
                    "ComparatorBistValidator : ValidateProtocol() -> ", ex);
            }
        }

        public TestCaseHelper.PDTestResult BuildResultTree(string testName)
        {
            // The parent node is always returned. If building a child throws, the parent may hold
            // fewer than five children.
            TestCaseHelper.PDTestResult testResult = new TestCaseHelper.PDTestResult("Bit Rate", "");
            try
            {
                // The child suffixes -1..-5 map to protocol response, BIST pattern, average bit
                // rate, drift and continuous-mode duration, in that order.
                TestCaseHelper.PDTestResult result = new TestCaseHelper.PDTestResult(testName + "-1", 0);
                result.UpdateTestResult(this.ProtocolResponseResult);
                result.UpdateTestDesc(this.ProtocolResponseDesc, -1, false);

                TestCaseHelper.PDTestResult result2 = new TestCaseHelper.PDTestResult(testName + "-2", 0);
                result2.UpdateTestResult(this.BistPatternResult);
                result2.UpdateTestDesc(this.BistPatternDesc, -1, false);

                TestCaseHelper.PDTestResult result3 = new TestCaseHelper.PDTestResult(testName + "-3", 0);
                result3.UpdateTestResult(this.FBitRateResult);
                result3.UpdateTestDesc(this.FBitRateDesc, -1, false);

                TestCaseHelper.PDTestResult result4 = new TestCaseHelper.PDTestResult(testName + "-4", 0);
                result4.UpdateTestResult(this.PBitRateResult);
                result4.UpdateTestDesc(this.PBitRateDesc, -1, false);

                TestCaseHelper.PDTestResult result5 = new TestCaseHelper.PDTestResult(testName + "-5", 0);
                result5.UpdateTestResult(this.TBistContModeResult);
                result5.UpdateTestDesc(this.TBistContModeDesc, -1, false);

                testResult.AddTest(result);
                testResult.AddTest(result2);
                testResult.AddTest(result3);
                testResult.AddTest(result4);
                testResult.AddTest(result5);
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ComparatorBistValidator : BuildResultTree() -> ", ex);
            }
            return testResult;
        }

        private void ValidateProtocolResponse(List<SelvaDex.PDMessage> msgList,
            SelvaDex.PDMessage bistRequest, int startIndex)
        {
            if (bistRequest == null)
            {
                this.ProtocolResponseResult = TestResult.Incomplete;
                this.ProtocolResponseDesc = "Tester failed to initiate " + SelvaDex.MsgType.BIST.DeclaredName();
                return;
            }

            int retryCount;
            bool collisionDetected;
            SelvaDex.PDMessage goodCRCmessage = PDStateMachine.VerifyGoodCRCresponse(
                msgList, bistRequest.msgType, startIndex, true,
                out retryCount, out collisionDetected, false);

            if (goodCRCmessage == null || goodCRCmessage.msgType != SelvaDex.MsgType.GoodCrc)
            {
                this.ProtocolResponseResult = TestResult.Failed;
                this.ProtocolResponseDesc = "UUT failed to send " + SelvaDex.MsgType.GoodCrc.DeclaredName();
                return;
            }

            // Gap between the end of the BIST request and the start of the GoodCRC, in seconds.
            // Abs keeps the check symmetric if the timestamps are out of order.
            double timediff = Math.Abs(goodCRCmessage.dStartTime - bistRequest.dStopTime);
            // Both limits are exclusive: exactly 25 us or exactly 195 us fails.
            if (timediff > 0.000025 && timediff < 0.000195)
            {
                this.ProtocolResponseResult = TestResult.Info;
                this.ProtocolResponseDesc = "Valid Protocol response for BIST Request";
            }
            else
            {
                this.ProtocolResponseResult = TestResult.Failed;
                this.ProtocolResponseDesc = "UUT failed to send " + SelvaDex.MsgType.GoodCrc.DeclaredName()
                    + " within time limit [ X > 25us && X < 195us]. Obtained time "
                    + (timediff * 1000000.0).ToString("#.####") + "us";
            }
        }

        private void ValidateBistPattern(SelvaDex.PDMessage bistResponse)
        {
            if (bistResponse == null)
            {
                this.BistPatternResult = TestResult.Failed;
                this.BistPatternDesc = "Could not find BIST response pattern from UUT. Rerun this test";
                return;
            }

            // A response that is present is reported as Info. Only its absence fails.
            this.BistPatternResult = TestResult.Info;
            this.BistPatternDesc = "Valid BIST response pattern";

            // The response start marks the comparator capture this condition owns.
            this.ConditionStartTicks = bistResponse.StartTickIndex;

            this.CcLineCarrierDurationSec = bistResponse.dStopTime - bistResponse.dStartTime;
            // The cross-check needs CarrierDurationSec. If ValidateProtocol runs before Validate,
            // that value is still 0 and the cross-check returns without logging.
            this.CrossCheckCarrierDuration();
        }

        /// <summary>
        /// Validate the average carrier bit rate: the rate of the 66..96 reference window plus
        /// the per-bit rates of the first FBITRATE_BIT_LIMIT bits.
        /// </summary>
        private void ValidateFBitRate(List<SelvaDex.UsbPdBit> bitList)
        {
            try
            {
                USBPDTestDetails test = new USBPDTestDetails(true, TestName.BIT_RATE_TEST);

                // The 30-interval reference mean is added as one extra measured value, ahead of
                // the per-bit rates, so it weighs the same as a single bit.
                double avgIntVal = FindAvgBitInt_32Bits(bitList);
                if (avgIntVal > 0)
                {
                    // Samples per bit are converted to bits per second. For example, a mean of
                    // 333.3 samples × 10 ns gives 3.333 us, about 300 kbps.
                    test.MeasurementResult.UpdateMeasValue(1.0 / (avgIntVal * SAMPLE_INTERVAL_SEC));
                }
                int loopLimit = Math.Min(bitList.Count, FBITRATE_BIT_LIMIT);
                // Starts at 2, so the interval between bits 0 and 1 is left out of the average.
                for (int i = 2; i < loopLimit; i++)
                {
                    double bitInterval = (bitList[i].StartBitIndex - bitList[i - 1].StartBitIndex) *
                        SAMPLE_INTERVAL_SEC;
                    // A zero or negative interval would give an infinite or negative rate, so it
                    // is skipped.
                    if (bitInterval > 0)
                        test.MeasurementResult.UpdateMeasValue(1.0 / bitInterval);
                }

                test.MeasurementResult.UpdateAvgMeas();
                MeasuredBitRate = test.MeasurementResult.AvgValue;
                m_TestEngine.BitRateTest(ref test, test.MeasurementResult.AvgValue);

                this.FBitRateResult = test.TestResult;
                this.FBitRateDesc = test.GetTestDescription();
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComparatorBistValidator : ValidateFBitRate() -> ", ex);
            }
        }

        /// <summary>
        /// Mean bit interval, in samples, over bits 66..96. Returns 0 when the carrier holds
        /// 96 bits or fewer.
        /// </summary>
        private double FindAvgBitInt_32Bits(List<SelvaDex.UsbPdBit> bitList)
        {
            // Bits up to index 96 are read, so more than 96 bits are needed. The method returns 0
            // rather than throwing on a short carrier.
            if (!(bitList.Count > 96)) return 0;

            double sum = 0;
            int counter = 0;
            // This loop covers 30 intervals (66..95), even though the name says 32 bits.
            for (int i = 66; i < 96; i++)
            {
                sum = sum + (bitList[i + 1].StartBitIndex - bitList[i].StartBitIndex);
                counter++;
            }
            return counter > 0 ? sum / counter : 0;
        }

        /// <summary>
        /// Validate the bit rate drift: a 32-bit moving average, seeded from the reference
        /// window, is compared against the reference bit rate of bits 31..63 and the mean
        /// absolute drift is tested.
        /// </summary>
        private void ValidatePBitRate(List<SelvaDex.UsbPdBit> bitList)
        {
            try
            {
                USBPDTestDetails test = new USBPDTestDetails(true, TestName.P_BITRATE_TEST);

                // The reference window reads indices up to 63, so at least 65 bits are needed.
                if (bitList.Count <= 64)
                {
                    PBitRateResult = TestResult.Incomplete;
                    PBitRateDesc = "The BIST carrier is too short to measure bit rate drift - " +
                        bitList.Count + " bits decoded, more than 64 required. Re-run the test case.";
                    return;
                }

                // Reference average over the bit intervals ending at bits 31..63.
                MeasResult referenceResult = new MeasResult();
                int i_min = 31;
                // The 33 intervals ending at bits 31..63 make up the reference.
                for (int i = i_min; i < 64; i++)
                {
                    double bitInterval = (bitList[i].StartBitIndex - bitList[i - 1].StartBitIndex) *
                        SAMPLE_INTERVAL_SEC;
                    if (bitInterval > 0)
                        referenceResult.UpdateMeasValue(1.0 / bitInterval);
                }

                referenceResult.UpdateAvgMeas();
                // NaN is tested because an average taken over no valid values may be NaN.
                if (double.IsNaN(referenceResult.AvgValue) ||
                    referenceResult.AvgValue <= 0)
                {
                    PBitRateResult = TestResult.Incomplete;
                    PBitRateDesc = "Unable to establish a reference bit rate from the comparator " +
                        "capture. Please report this issue to Contoso support with the test data.";
                    return;
                }

                ReferenceBitRate = referenceResult.AvgValue;

                int end_idx = bitList.Count;
                // On a long carrier the loop stops at bit 1000. On a shorter one it stops 33 bits
                // early, so that i + 32 + 1 stays inside the list.
                if (end_idx > PBITRATE_BIT_LIMIT) end_idx = PBITRATE_BIT_LIMIT;
                else end_idx = end_idx - (PBITRATE_WINDOW_BITS + 1);

                // Seed the moving average with the rate of the reference window.
                double avgBitRate = FindAvgBitInt_32Bits(bitList);
                if (avgBitRate <= 0)
                {
                    PBitRateResult = TestResult.Incomplete;
                    PBitRateDesc = "The BIST carrier is too short to seed the drift measurement - " +
                        bitList.Count + " bits decoded. Re-run the test case.";
                    return;
                }
                // The reference window's mean interval becomes the first moving-average value, in
                // bits per second.
                double prevBitRate = 1.0 / (avgBitRate * SAMPLE_INTERVAL_SEC);

                List<double> CompareBitRateList = new List<double>();
                List<double> BitRateList = new List<double>();
                // GetAvgBitRate returns 0 once its window runs past the carrier. A 0 would count
                // as 100 % drift, and the end index above is chosen to avoid that.
                for (int i = 64; i < end_idx; i++)
                {
                    double currentBitRate = GetAvgBitRate(bitList, i, i +
                        PBITRATE_WINDOW_BITS, prevBitRate);
                    BitRateList.Add(currentBitRate);
                    // Absolute percent drift. For example, 306 kbps against a 300 kbps reference
                    // gives 2 %.
                    CompareBitRateList.Add(Math.Abs((currentBitRate - ReferenceBitRate) /
                        ReferenceBitRate * 100.0));
                    prevBitRate = currentBitRate;
                }

                if (CompareBitRateList.Count == 0)
                {
                    PBitRateResult = TestResult.Incomplete;
                    PBitRateDesc = "The BIST carrier is too short to measure bit rate drift - " +
                        bitList.Count + " bits decoded. Re-run the test case.";
                    return;
                }
                MeasuredDriftPercent = CompareBitRateList.Average();

                double avgReportedBitRate = BitRateList.Average();
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                    "#TD.PD.PHY.E4 :: Average bit rate " + avgReportedBitRate.ToString(),
                    AppFrameWork.DebLogIdentifier.Info);

                test.MeasurementResult.UpdateMeasValue(MeasuredDriftPercent);
                test.MeasurementResult.UpdateAvgMeas();

                m_TestEngine.P_BitRate(ref test, MeasuredDriftPercent);

                this.PBitRateResult = test.TestResult;
                this.PBitRateDesc = test.GetTestDescription();

                // Logging only. It runs only after a drift result was produced, and it needs
                // ReferenceBitRate to be set.
                LogCtsWorstCaseDrift(bitList);
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComparatorBistValidator : ValidatePBitRate() -> ", ex);
            }
        }

        /// <summary>
        /// Incremental 32-bit moving average bit rate: removes the rate of the interval at
        /// startIndex and adds the rate of the interval at stopIndex.
        /// </summary>
        private double GetAvgBitRate(List<SelvaDex.UsbPdBit> bitList, int startIndex,
            int stopIndex, double averageBitRate)
        {
            try
            {
                // The window must stop at least one bit before the end of the carrier.
                if (!(stopIndex + 1 < bitList.Count))
                    return 0;   // window extends past the decoded carrier

                double bitInterval1 = (bitList[startIndex].StartBitIndex -
                    bitList[startIndex - 1].StartBitIndex) * SAMPLE_INTERVAL_SEC;
                double bitInterval2 = (bitList[stopIndex].StartBitIndex -
                    bitList[stopIndex - 1].StartBitIndex) * SAMPLE_INTERVAL_SEC;

                if (bitInterval1 <= 0 || bitInterval2 <= 0)
                    return averageBitRate;  // degenerate bit timing - carry the last reading

                double bitRateVal1 = 1.0 / bitInterval1;
                double bitRateVal2 = 1.0 / bitInterval2;
                // One interval's rate is taken out of the 32-wide average to leave a 31-wide
                // average, and the newest rate is added back to make 32 again. For example, with
                // an average of 300000, an old rate of 310000 and a new rate of 290000, the result
                // is 299375.
                double filteredRate = ((averageBitRate * 32) - bitRateVal1) / 31;
                return ((filteredRate * 31) + bitRateVal2) / 32;
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComparatorBistValidator : GetAvgBitRate() -> ", ex);
                return averageBitRate;
            }
        }

        /// <summary>
        /// Diagnostic only: worst absolute drift from the reference bit rate over up to 256
        /// windows of 32 bit intervals, stepped every 4 bits.
        /// </summary>
        private void LogCtsWorstCaseDrift(List<SelvaDex.UsbPdBit> bitList)
        {
            try
            {
                // Without a reference rate there is nothing to take drift against.
                if (ReferenceBitRate <= 0) return;

                double worstDriftPercent = 0;
                int windowCount = 0;
                // Windows start at bits 0, 4, 8 and so on. Each spans 32 intervals, and at most
                // 256 windows are counted. Skipped windows do not count toward the 256.
                for (int start = 0;
                     windowCount < CTS_WINDOW_COUNT && start + CTS_WINDOW_BITS < bitList.Count;
                     start += CTS_STEP_BITS)
                {
                    double intervalSec = (bitList[start + CTS_WINDOW_BITS].StartBitIndex -
                        bitList[start].StartBitIndex) * SAMPLE_INTERVAL_SEC;
                    if (intervalSec <= 0)
                        continue;   // degenerate bit timing in this window - skip it

                    // 32 intervals over their total time. For example, 32 / 106.67 us is about 300
                    // kbps.
                    double windowRateBps = CTS_WINDOW_BITS / intervalSec;
                    double driftPercent = Math.Abs((windowRateBps - ReferenceBitRate) /
                        ReferenceBitRate * 100.0);
                    if (driftPercent > worstDriftPercent) worstDriftPercent = driftPercent;
                    windowCount++;
                }
                if (windowCount == 0) return;

                CtsWorstCaseDriftPercent = worstDriftPercent;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                    "ComparatorBistValidator: CTS step 8f worst case over " + windowCount +
                    " windows - drift " + worstDriftPercent.ToString("#0.####") +
                    " % (reported mean " + MeasuredDriftPercent.ToString("#0.####") + " %, reference " +
                    (ReferenceBitRate / 1000.0).ToString("#.###") + " Kbps)",
                    AppFrameWork.DebLogIdentifier.Info);
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComparatorBistValidator : LogCtsWorstCaseDrift() -> ", ex);
            }
        }

        /// <summary>
        /// BIST continuous mode duration check: the decoded carrier duration must lie within
        /// 30 ms to 60 ms.
        /// </summary>
        private void ValidateTBistContMode()
        {
            double duration = CarrierDurationSec;
            // A duration of 0 comes from a carrier of fewer than two bits, or one whose duration
            // cannot be worked out.
            if (duration <= 0)
            {
                TBistContModeResult = TestResult.Incomplete;
                TBistContModeDesc = "Invalid time stamp, please report this issue to Contoso support with test data";
                return;
            }

            const double minDurationSec = 30 / 1000.0;
            const double maxDurationSec = 60 / 1000.0;
            // Both limits are inclusive. A duration inside them is reported as Info, not as a
            // pass.
            TBistContModeResult = (duration >= minDurationSec && duration <= maxDurationSec) ?
                TestResult.Info : TestResult.Failed;
            TBistContModeDesc = "BIST pattern duration " + ModuleHelper.FormatTime(duration, Units.ms) +
                " [Limit : (" + (minDurationSec * 1000.0).ToString() + " ~ " + (maxDurationSec * 1000.0).ToString() + ")ms]";
        }

        // Logs when the comparator carrier duration and the CC-line BIST message duration
        // disagree by more than the allowed tolerance.
        private void CrossCheckCarrierDuration()
        {
            // The check is skipped unless both durations are known. It only logs and never changes
            // a result.
            if (CcLineCarrierDurationSec <= 0 || CarrierDurationSec <= 0)
                return;

            double deltaSec = Math.Abs(CarrierDurationSec - CcLineCarrierDurationSec);
            // The tolerance is relative to the CC-line duration. For example, with 45 ms on the CC
            // line, a gap over 4.5 ms is logged.
            if (deltaSec > CcLineCarrierDurationSec * DURATION_CROSSCHECK_TOLERANCE)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                    "ComparatorBistValidator: carrier duration disagreement - comparator " +
                    ModuleHelper.FormatTime(CarrierDurationSec, Units.ms) + ", CC line " +
                    ModuleHelper.FormatTime(CcLineCarrierDurationSec, Units.ms), AppFrameWork.DebLogIdentifier.Info);
            }
        }

        /// <summary>
        /// Diagnostic only: minimum and maximum bit rate over up to 256 windows of 32 bit
        /// intervals, stepped every 4 bits. Does not affect the pass/fail decision.
        /// </summary>
        private void LogCtsWorstCase(List<SelvaDex.UsbPdBit> bitList)
        {
            try
            {
                // The starting values are extremes, so the first window sets both the minimum and
                // the maximum.
                double worstMinRate = double.MaxValue;
                double worstMaxRate = double.MinValue;
                int windowCount = 0;

                for (int start = 0;
                     windowCount < CTS_WINDOW_COUNT && start + CTS_WINDOW_BITS < bitList.Count;
                     start += CTS_STEP_BITS)
                {
                    double intervalSec = (bitList[start + CTS_WINDOW_BITS].StartBitIndex -
                        bitList[start].StartBitIndex) * SAMPLE_INTERVAL_SEC;
                    if (intervalSec <= 0)
                        continue;   // degenerate bit timing in this window - skip it

                    double windowRateBps = CTS_WINDOW_BITS / intervalSec;
                    if (windowRateBps < worstMinRate) worstMinRate = windowRateBps;
                    if (windowRateBps > worstMaxRate) worstMaxRate = windowRateBps;
                    windowCount++;
                }

                if (windowCount == 0) return;

                CtsWorstCaseBitRateMin = worstMinRate;
                CtsWorstCaseBitRateMax = worstMaxRate;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info,
                    "ComparatorBistValidator: CTS step 8 worst case over " + windowCount +
                    " windows - min " + (worstMinRate / 1000.0).ToString("#.###") + " Kbps, max " +
                    (worstMaxRate / 1000.0).ToString("#.###") + " Kbps (reported average " +
                    (MeasuredBitRate / 1000.0).ToString("#.###") + " Kbps)",
                    AppFrameWork.DebLogIdentifier.Info);
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComparatorBistValidator : LogCtsWorstCase() -> ", ex);
            }
        }

        #region Comparator Capture Collection

        /// <summary>
        /// Pull the comparator payloads out of the HSADC data. Chunks whose words are not
        /// mostly all zeros or all ones are counted as foreign and rejected.
        /// </summary>
        private List<ComparatorChunk> CollectComparatorChunks(List<RTDataChunk> chunks)
        {
            var comparatorChunks = new List<ComparatorChunk>();
            try
            {
                // Given chunks take precedence over the host store. An empty given list is not
                // replaced by the host store.
                var source = chunks ?? AppFrameWork.FWAppObj.FWHost.RTDataManager.HsadcDataStore;
                if (source == null || source.Count == 0)
                {
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                        "ComparatorBistValidator: HsadcDataStore is empty", AppFrameWork.DebLogIdentifier.Info);
                    return comparatorChunks;
                }

                // Snapshot the store before iterating.
                foreach (var chunk in source.ToList())
                {
                    if (chunk == null || chunk.ChannelInfo == null)
                        continue;

                    // Every channel of a chunk is tested on its own, and only its payload decides
                    // whether it is comparator data.
                    foreach (KeyValuePair<int, RTChannelData> pair in chunk.ChannelInfo)
                    {
                        var data = pair.Value?.Data;
                        if (data == null || data.Count == 0)
                            continue;
                        if (!IsComparatorPayload(data))
                        {
                            ForeignChunkCount++;
                            continue;   // not comparator data
                        }

                        comparatorChunks.Add(new ComparatorChunk
                        {
                            Words = data,
                            TimeStamp = chunk.TimeStamp,
                            ChannelId = pair.Key
                        });
                        ComparatorChunkCount++;

                        // Each 16-bit word carries 16 comparator samples.
                        TotalSamples += data.Count * 16L;
                    }
                }
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComparatorBistValidator : CollectComparatorChunks() -> ", ex);
            }
            return comparatorChunks;
        }

        /// <summary>
        /// Split the capture into partitions wherever consecutive chunks are not exactly one
        /// chunk cadence apart.
        /// </summary>
        private List<List<ComparatorChunk>> PartitionCaptures(List<ComparatorChunk> capture)
        {
            var partitions = new List<List<ComparatorChunk>>();
            try
            {
                TicksPerChunk = MeasureTicksPerChunk(capture);

                var current = new List<ComparatorChunk>();
                for (int i = 0; i < capture.Count; i++)
                {
                    // A zero or negative timestamp is never treated as a break, so it joins the
                    // current partition.
                    if (i > 0 && TicksPerChunk > 0 &&
                        capture[i].TimeStamp > 0 && capture[i - 1].TimeStamp > 0 &&
                        capture[i].TimeStamp != capture[i - 1].TimeStamp + TicksPerChunk)
                    {
                        if (current.Count > 0)
                        {
                            partitions.Add(current);
                            current = new List<ComparatorChunk>();
                        }
                    }
                    current.Add(capture[i]);
                }
                if (current.Count > 0)
                    partitions.Add(current);
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComparatorBistValidator : PartitionCaptures() -> ", ex);
            }
            return partitions;
        }

        /// <summary>
        /// Choose the capture that belongs to the test condition being validated: a single
        /// capture for a single condition, otherwise the partition whose time span contains
        /// this condition's BIST response.
        /// </summary>
        private List<ComparatorChunk> SelectPartition(List<List<ComparatorChunk>> partitions, int conditionCount)
        {
            if (partitions == null || partitions.Count == 0)
                return null;
            // With a single condition and a single partition, the partition is used without
            // checking timestamps.
            if (partitions.Count == 1 && conditionCount <= 1)
            {
                SelectedPartitionIndex = 0;
                return partitions[0];
            }
            // Capture timestamps and ConditionStartTicks are compared directly, so both must use
            // the same tick base.
            if (conditionCount > 1 && partitions.Count < conditionCount)
                return null;   // fewer captures than conditions
            if (ConditionStartTicks <= 0)
                return null;   // no way to tell which capture this condition owns

            for (int p = 0; p < partitions.Count; p++)
            {
                var part = partitions[p];
                long start = part[0].TimeStamp;
                // The end is exclusive and reaches one cadence past the last chunk's timestamp, so
                // the last chunk's span is included.
                long end = part[part.Count - 1].TimeStamp + (TicksPerChunk > 0 ? TicksPerChunk : 0);
                if (ConditionStartTicks >= start && ConditionStartTicks < end)
                {
                    SelectedPartitionIndex = p;
                    return part;
                }
            }
            return null;   // nothing in this run covers the condition
        }

        private static bool IsComparatorPayload(List<ushort> words)
        {
            int binary = 0;
            for (int i = 0; i < words.Count; i++)
            {
                if (words[i] == 0x0000 || words[i] == 0xFFFF) binary++;
            }
            // The threshold is inclusive: a chunk of 10 words with 5 binary words qualifies.
            return binary >= words.Count * BINARY_WORD_SHARE_MIN;
        }

        /// <summary>
        /// The most frequent positive timestamp delta between consecutive chunks.
        /// </summary>
        private static int MeasureTicksPerChunk(List<ComparatorChunk> capture)
        {
            var counts = new Dictionary<long, int>();
            for (int i = 1; i < capture.Count; i++)
            {
                if (capture[i].TimeStamp <= 0 || capture[i - 1].TimeStamp <= 0)
                    continue;

                long delta = capture[i].TimeStamp - capture[i - 1].TimeStamp;
                // Repeated or reversed timestamps are left out, so they cannot win as the cadence.
                if (delta <= 0) continue;

                counts[delta] = counts.TryGetValue(delta, out int c) ? c + 1 : 1;
            }

            long bestDelta = 0;
            int bestCount = 0;
            // On a tie, the first delta enumerated wins.
            foreach (var entry in counts)
            {
                if (entry.Value > bestCount)
                {
                    bestCount = entry.Value;
                    bestDelta = entry.Key;
                }
            }
            return (int)bestDelta;
        }

        /// <summary>
        /// Reconstruct the comparator's sample stream as runs of identical level. Each word is
        /// read MSB first, one sample per bit. A timestamp gap closes the current run and
        /// advances the sample cursor by the estimated number of lost samples.
        /// Times are in sample units (10 ns).
        /// </summary>
        private List<ComparatorRun> BuildRuns(List<ComparatorChunk> capture)
        {
            var runs = new List<ComparatorRun>();
            try
            {
                // Measured again from the same capture, so gaps are judged against this
                // partition's own cadence.
                TicksPerChunk = MeasureTicksPerChunk(capture);

                long cursor = 0;              // sample time
                int runLevel = -1;
                long runStart = 0;
                long runLength = 0;
                long lastCapturedTimestamp = -1;

                foreach (var chunk in capture)
                {
                    // A missing chunk shows up as a delta larger than one cadence. Close the
                    // current run at the break and account for the lost samples.
                    if (lastCapturedTimestamp > 0 && chunk.TimeStamp > 0 && TicksPerChunk > 0)
                    {
                        long expected = lastCapturedTimestamp + TicksPerChunk;
                        if (chunk.TimeStamp != expected)
                        {
                            long lostTicks = chunk.TimeStamp - expected;
                            TimestampGapCount++;

                            // The open run is closed at the gap, so no run spans lost samples. A
                            // level that carries on after the gap starts a new run.
                            if (runLevel != -1)
                            {
                                runs.Add(new ComparatorRun { Level = runLevel, Start = runStart, Length = runLength });
                                runLevel = -1;
                            }
                            // A smaller-than-expected delta closes the run and counts as a gap,
                            // but does not move the cursor.
                            if (lostTicks > 0)
                            {
                                // Lost ticks are scaled by samples per chunk. For example, 64
                                // words (1024 samples) at 500 ticks per chunk with 1000 lost ticks
                                // gives 2048 samples.
                                long lostSamples = (long)Math.Round(lostTicks * (chunk.Words.Count * 16.0) / TicksPerChunk);
                                MissingSampleCount += lostSamples;
                                cursor += lostSamples;
                            }
                        }
                    }

                    // Chunks without a timestamp advance the last good one by one cadence, so the
                    // next chunk is compared across them.
                    if (chunk.TimeStamp > 0)
                        lastCapturedTimestamp = chunk.TimeStamp;
                    else if (lastCapturedTimestamp > 0)
                        lastCapturedTimestamp += TicksPerChunk;

                    // MSB first.
                    for (int w = 0; w < chunk.Words.Count; w++)
                    {
                        int word = chunk.Words[w];
                        for (int bit = 15; bit >= 0; bit--)
                        {
                            // Bit 15 is read first, so sample order follows the word's MSB-to-LSB
                            // order.
                            int level = (word >> bit) & 0x1;
                            if (level == runLevel)
                            {
                                runLength++;
                            }
                            else
                            {
                                if (runLevel != -1)
                                {
                                    runs.Add(new ComparatorRun { Level = runLevel, Start = runStart, Length = runLength });
                                }
                                runLevel = level;
                                runStart = cursor;
                                runLength = 1;
                            }
                            cursor++;
                        }
                    }
                }

                if (runLevel != -1)
                {
                    runs.Add(new ComparatorRun { Level = runLevel, Start = runStart, Length = runLength });
                }
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComparatorBistValidator : BuildRuns() -> ", ex);
            }
            return runs;
        }
        #endregion

        #region BMC Decode

        /// <summary>
        /// The BMC half period in samples: the most common run length among runs of at least
        /// MIN_SYMBOL_SAMPLES.
        /// </summary>
        private int MeasureHalfPeriod(List<ComparatorRun> runs)
        {
            var histogram = new Dictionary<long, int>();
            foreach (var run in runs)
            {
                // Short runs are ignored so that glitches and noise cannot win the histogram.
                if (run.Length < MIN_SYMBOL_SAMPLES) continue;
                histogram[run.Length] = histogram.TryGetValue(run.Length, out int c) ? c + 1 : 1;
            }

            // Choose the most common valid run length.
            long best = 0;
            int bestCount = 0;
            // On a tie, the first length enumerated wins.
            foreach (var entry in histogram)
            {
                if (entry.Value > bestCount)
                {
                    bestCount = entry.Value;
                    best = entry.Key;
                }
            }
            return (int)best;
        }

        /// <summary>
        /// Decode the runs as BMC: a two-half-period run is a 0, two consecutive half-period
        /// runs are a 1. Any other run ends the current segment. The carrier is then selected
        /// from the decoded segments.
        /// </summary>
        private List<UsbPdBit> ExtractCarrierBits(List<ComparatorRun> runs, int halfPeriod)
        {
            var segments = new List<List<UsbPdBit>>();
            var bits = new List<UsbPdBit>();
            int twoHalfPeriod = halfPeriod * 2;

            int index = 0;
            while (index < runs.Count)
            {
                var run = runs[index];
                // The test for a full-period run comes first, because with a 25 % tolerance the
                // half-period and full-period ranges do not overlap.
                if (IsNear(run.Length, twoHalfPeriod))
                {
                    // Data-0: one run for the whole bit.
                    bits.Add(new UsbPdBit(0, run.Start, run.Start + halfPeriod, false));
                    index++;
                }
                else if (IsNear(run.Length, halfPeriod) && index + 1 < runs.Count &&
                    IsNear(runs[index + 1].Length, halfPeriod))
                {
                    // Data-1: two half-period runs.
                    bits.Add(new UsbPdBit(1, run.Start, run.Start + halfPeriod, false));
                    index += 2;
                }
                else
                {
                    // A non-BMC run closes this segment.
                    if (bits.Count > 0)
                    {
                        segments.Add(bits);
                        bits = new List<UsbPdBit>();
                    }
                    index++;
                }
            }
            if (bits.Count > 0)
                segments.Add(bits);

            LogSegmentInventory(segments);
            return SelectCarrier(segments);
        }

        /// <summary>Choose the longest segment that meets the bit and duration minimums.</summary>
        private List<UsbPdBit> SelectCarrier(List<List<UsbPdBit>> segments)
        {
            List<UsbPdBit> carrier = null;
            double longestSec = 0;
            foreach (var segment in segments)
            {
                // Segments need at least 128 bits and at least 10 ms. On an equal duration, the
                // earlier segment is kept.
                if (segment.Count < MIN_BITS_REQUIRED) continue;
                double durationSec = MeasurePatternDuration(segment);

                // Too short to be the BIST carrier.
                if (durationSec < CARRIER_MIN_SELECT_SEC) continue;

                if (durationSec > longestSec)
                {
                    longestSec = durationSec;
                    carrier = segment;
                }
            }
            return carrier;
        }

        /// <summary>
        /// Span from the first bit's start to the last bit's start, plus one full bit period
        /// (two half periods).
        /// </summary>
        private double MeasurePatternDuration(List<UsbPdBit> bits)
        {
            if (bits == null || bits.Count < 2) return 0;
            double spanSamples = bits[bits.Count - 1].StartBitIndex - bits[0].StartBitIndex;
            // One full bit period is added so the last bit's own length is counted. For example,
            // with 15000 bits 333 samples apart and a half period of 167, (14999 × 333 + 334) × 10
            // ns is about 49.95 ms.
            return (spanSamples + (HalfPeriodSamples * 2)) * SAMPLE_INTERVAL_SEC;
        }

        private static bool IsNear(long value, int target)
        {
            // The tolerance is at least 2 samples, so a short target still allows some jitter. For
            // example, a 167-sample half period accepts 126..208.
            return Math.Abs(value - target) <= Math.Max(2, target * PERIOD_TOLERANCE);
        }
        #endregion

        #region Diagnostics

        /// <summary>
        /// Log the number of decoded segments and the five with the most bits.
        /// </summary>
        private void LogSegmentInventory(List<List<UsbPdBit>> segments)
        {
            try
            {
                if (segments == null || segments.Count == 0)
                {
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                        "ComparatorBistValidator: no BMC segments decoded", AppFrameWork.DebLogIdentifier.Info);
                    return;
                }

                var longest = segments
                    .Select(s => new { Bits = s.Count, Ms = (s[s.Count - 1].StartBitIndex - s[0].StartBitIndex) * SAMPLE_INTERVAL_SEC * 1000.0 })
                    .OrderByDescending(s => s.Bits)
                    .Take(5);

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                    "ComparatorBistValidator: " + segments.Count + " BMC segment(s); longest - " +
                    string.Join(", ", longest.Select(s => s.Bits + " bits/" + s.Ms.ToString("#.###") + " ms")),
                    AppFrameWork.DebLogIdentifier.Info);
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "ComparatorBistValidator : LogSegmentInventory() -> ", ex);
            }
        }

        private void LogDiagnostics()
        {
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                "ComparatorBistValidator: " + ComparatorChunkCount + " comparator chunk(s), " +
                ForeignChunkCount + " non-comparator chunk(s) skipped, " + TotalSamples +
                " samples, " + TotalRuns + " runs, half period " + HalfPeriodSamples +
                " samples, ticks/chunk " + TicksPerChunk +
                ", timestamp gaps " + TimestampGapCount + " (" + MissingSampleCount + " samples lost)",
                AppFrameWork.DebLogIdentifier.Info);
        }
        #endregion

        #region Result Reporting
        private string DescribeMissingPartition(int conditionCount)
        {
            if (conditionCount > 1 && PartitionCount < conditionCount)
            {
                return "The comparator capture holds " + PartitionCount + " capture(s) but this " +
                    "test case has " + conditionCount + " test conditions, so a capture cannot be " +
                    "matched to a condition. Re-run the test case.";
            }
            if (ConditionStartTicks <= 0)
            {
                return "No BIST response was decoded on the CC line for this test condition, so " +
                    "the matching comparator capture could not be identified. Re-run the test case.";
            }
            return "None of the " + PartitionCount + " comparator capture(s) covers this test " +
                "condition's BIST response. Re-run the test case; if it repeats, report this to " +
                "Contoso support with the test data.";
        }

        private string DescribeMissingCarrier(int decodedBits)
        {
            // Only the foreign count is tested. Chunks dropped for having no channel data are not
            // counted.
            if (ComparatorChunkCount == 0 && ForeignChunkCount > 0)
            {
                return "The HSADC capture holds no comparator data - all " + ForeignChunkCount +
                    " chunk(s) carried analog samples. Check that cmpDataEn is set and that the " +
                    "comparator channel is selected, then re-run the test case.";
            }
            if (TimestampGapCount > 0)
            {
                return "The comparator capture is not continuous - " + TimestampGapCount + " gap(s) " +
                    "totalling " + MissingSampleCount + " lost samples broke the BIST carrier into fragments. " +
                    "Re-run the test case; if it repeats, report this to Contoso support with the test data.";
            }
            return "Could not find a BIST carrier of at least " + CARRIER_MIN_SELECT_SEC * 1000.0 +
                " ms in the comparator capture (longest decoded run " + decodedBits +
                " bits). Re-run the test case.";
        }

        /// <summary>
        /// Only the three comparator results are set. The protocol and pattern results stay as
        /// ValidateProtocol left them.
        /// </summary>
        private void SetBitRateIncomplete(string reason)
        {
            FBitRateResult = TestResult.Incomplete;
            FBitRateDesc = reason;
            PBitRateResult = TestResult.Incomplete;
            PBitRateDesc = reason;
            TBistContModeResult = TestResult.Incomplete;
            TBistContModeDesc = reason;
        }
        #endregion

        #region Nested Types
        private sealed class ComparatorChunk
        {
            public List<ushort> Words;
            public long TimeStamp;
            public int ChannelId;
        }

        private sealed class ComparatorRun
        {
            public int Level;
            public long Start;
            public long Length;
        }
        #endregion
    }
}
