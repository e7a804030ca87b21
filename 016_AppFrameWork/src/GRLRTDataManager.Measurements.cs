/*
 * Turns the stored real-time sample chunks (AdcDataStore for the ADC stream, QdDataStore for the
 * QD stream) into measurements: interpolated point readings, averages with min and max,
 * threshold-crossing ticks, edge lists and slew rates. Public overloads that take seconds convert
 * them to clock ticks with GetTicksForTime and pass the work to tick-based overloads; the uint and
 * enum channel overloads only cast to int. Most ADC measurements step through time one sample
 * period (m_TicksPer100Samples / 100 ticks) at a time and call GetValueAtTime. That method first
 * blocks in CheckIfADCDataRead until acquisition has passed the requested tick, then interpolates
 * between two raw samples and decodes the result. The slew-rate path filters QD chunks by time,
 * then by voltage, then compares the first and last kept samples. Exceptions are mostly caught and
 * logged, and a default such as 0 or -1 is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork.C2MoiConfigurations;
using AppFrameWork.RealTimeDataModule;

namespace AppFrameWork
{
    public partial class GRLRTDataManager
    {
        /// <summary>
        /// Filters time-windowed QD chunks by the decoded first sample of the channel, keeping
        /// those strictly inside the voltage band shrunk by 0.4 at each end; returns null when a
        /// rising run spans too little voltage.
        /// </summary>
        public List<RTDataChunk> TakeAllQDSamples_WithinVoltage(int channelNumber, List<RTDataChunk> Qdtempstore_withInRange, double V1_Voltage, double V2_Voltage, bool IsRising = true)
        {
            List<RTDataChunk> Qdsamples = new List<RTDataChunk>();
            // Only the rising branch fills this list, so the spread check further down can only
            // reject rising data.
            List<double> qdValues = new List<double>();

            try
            {
                if (IsRising)
                {
                    //Get All samples in voltage within  V1+0.4 and V2-0.4
                    for (int k = 0; k < Qdtempstore_withInRange.Count - 1; k++)
                    {
                        // The loop bound Count - 1 means the last chunk in the list is never
                        // examined; an empty list skips the loop and an empty result is returned.
                        var QdPrevData = Qdtempstore_withInRange[k];

                        // Only the first raw value of the channel in each chunk is decoded; a
                        // chunk without this channel throws, and the catch below then returns
                        // whatever was collected so far.
                        var measVal = Decode12BitADCValue(channelNumber, QdPrevData.ChannelInfo[channelNumber].Data.First());
                        qdValues.Add(measVal);

                        var qdTime = GetTimeForTicks(QdPrevData.TimeStamp);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Sample Count _ By Voltage  :" + Qdtempstore_withInRange.Count.ToString() + ",Value : " + measVal.ToString() + ",Time : " + qdTime.ToString(), DebLogIdentifier.NONE);
                        // Example: V1 = 0.5 and V2 = 5.0 keep only samples with 0.9 < value < 4.6;
                        // a band narrower than 0.8 keeps nothing.
                        if (measVal > V1_Voltage + 0.4 && measVal < V2_Voltage - 0.4)
                        {
                            Qdsamples.Add(Qdtempstore_withInRange[k]);
                        }
                    }
                }
                else
                {
                    //Get All samples in voltage within  lower bound +0.4 and upper bound -0.4
                    for (int k = 0; k < Qdtempstore_withInRange.Count - 1; k++)
                    {
                        var QdPrevData = Qdtempstore_withInRange[k];

                        var measVal = Decode12BitADCValue(channelNumber, QdPrevData.ChannelInfo[channelNumber].Data.First());

                        var qdTime = GetTimeForTicks(QdPrevData.TimeStamp);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Sample Count _ By Voltage  :" + Qdtempstore_withInRange.Count.ToString() + ",Value : " + measVal.ToString() + ",Time : " + qdTime.ToString(), DebLogIdentifier.NONE);
                        // For falling data the two limits may come in either order, so Min and Max
                        // fix which one gets the +0.4 and which the -0.4 margin.
                        if (measVal > Math.Min(V1_Voltage, V2_Voltage) + 0.4 && measVal < Math.Max(V1_Voltage, V2_Voltage) - 0.4)
                        {
                            Qdsamples.Add(Qdtempstore_withInRange[k]);
                        }
                    }
                }

                #region "Optimise QD Samples"
                // Signed spread between the first and last decoded values: with values 1.0 up to
                // 2.5 the spread is 1.5, under 2, so null is returned; a drop gives a negative
                // spread and is rejected too.
                if (qdValues.Count > 2)
                {
                    double vdiff = qdValues[qdValues.Count - 1] - qdValues[0];
                    if (vdiff < 2)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "VDiff : " + vdiff.ToString(), DebLogIdentifier.NONE);
                        // A null result makes GetSlewRateUsingQDData return -1 instead of
                        // computing a rate.
                        return null;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // No rethrow: the caller gets the partial list built before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "RTDataManager -->> TakeAllQDSamples_WithinVoltage -->> " + ex, DebLogIdentifier.NONE);
            }

            return Qdsamples;
        }

        /// <summary>
        /// Returns the endpoint slew rate from the first and last chunk of the list, and through
        /// the out values the smallest and largest rate between successive in-window chunks that
        /// carry the channel.
        /// </summary>
        private double getSlewRateUsingQDData(int channelNumber, long startClockTick, long timeInterval, List<RTDataChunk> RTDataChunkList, out double minSlewRate, out double maxSlewRate)
        {
            double slewRate = 0;
            minSlewRate = double.MaxValue;
            maxSlewRate = double.MinValue;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "RTDataChunkList Count : " + RTDataChunkList.Count.ToString(), DebLogIdentifier.NONE);
            try
            {
                int srart = 0;
                int end = 0;
                // For a non-empty list end is the last index, so the Count > end test below holds;
                // an empty list leaves end at 0 and skips the endpoint calculation, giving 0.
                if (RTDataChunkList.Count > 0)
                {
                    end = RTDataChunkList.Count - 1;
                }
                int count = 0;
                double SR = 0;
                long qdEndTime = startClockTick + timeInterval;

                if (RTDataChunkList.Count > end)
                {
                    RTDataChunk CurrentSampleData = null;
                    RTDataChunk NextSampleData = null;

                    CurrentSampleData = RTDataChunkList[srart];
                    NextSampleData = RTDataChunkList[end];

                    var currentSampleValue = Decode12BitADCValue(channelNumber, CurrentSampleData.ChannelInfo[channelNumber].Data.First(), true);
                    var nextSampleValue = Decode12BitADCValue(channelNumber, NextSampleData.ChannelInfo[channelNumber].Data.First(), true);

                    // Example: decoded 1.0 at the first chunk and 5.0 at the last, 0.002 time
                    // units apart, give 4.0 / (0.002 * 1000) = 2.0.
                    double VoltageDiff = Math.Abs(nextSampleValue - currentSampleValue);

                    double CurrentSampleTime = GetTimeForTicks(CurrentSampleData.TimeStamp);
                    double NextSampleTime = GetTimeForTicks(NextSampleData.TimeStamp);
                    double TimeDiff = Math.Abs(NextSampleTime - CurrentSampleTime) * 1000;

                    // This endpoint rate is the value returned; the pair loop below only feeds
                    // minSlewRate and maxSlewRate.
                    slewRate = VoltageDiff / TimeDiff;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "RTDataChunkList_ Count : " + RTDataChunkList.Count.ToString() + " ,start : " + srart.ToString() + ",End : " + end.ToString() + ",Time Diff : " + TimeDiff.ToString() + ", Voltage Diff :" + VoltageDiff.ToString() + ",currentSampleValue :" + currentSampleValue.ToString() + ",nextSampleValue : " + nextSampleValue.ToString() + ", CurrentSampleTime :" + CurrentSampleTime.ToString() + " nextSampleTime : " + NextSampleTime.ToString() + "slewRate :" + slewRate.ToString(), DebLogIdentifier.NONE);
                }


                // The bound Count - 1 skips the last chunk as a starting point, since it has no
                // successor to pair with.
                for (int k = 0; k < RTDataChunkList.Count - 1; k++)
                {
                    RTDataChunk CurrentSampleData = RTDataChunkList[k];


                    // The window is inclusive at both ends and the list is assumed time ordered,
                    // because the else branch stops the scan at the first chunk past the end.
                    if (CurrentSampleData.TimeStamp >= startClockTick && CurrentSampleData.TimeStamp <= qdEndTime && CurrentSampleData.ChannelInfo.ContainsKey(channelNumber))
                    {
                        int nextSampl = k;
                        RTDataChunk NextSampleData;


                        // Walks forward to the next chunk that has the channel; if none exists the
                        // index runs past the list, and the exception is caught below and gives a
                        // return value of 0.
                        do
                        {
                            nextSampl++;
                            NextSampleData = RTDataChunkList[nextSampl];
                        }
                        while (!RTDataChunkList[nextSampl].ChannelInfo.ContainsKey(channelNumber));



                        var previousSampleValue = Decode12BitADCValue(channelNumber, NextSampleData.ChannelInfo[channelNumber].Data.First(), true);
                        var nextSampleValue = Decode12BitADCValue(channelNumber, CurrentSampleData.ChannelInfo[channelNumber].Data.First(), true);

                        double NextSampleTime = GetTimeForTicks(NextSampleData.TimeStamp);
                        double CurrentSampleTime = GetTimeForTicks(CurrentSampleData.TimeStamp);
                        // The absolute voltage difference makes the order of the two values
                        // irrelevant, but the time difference is not made absolute, so it is
                        // positive only for time-ordered chunks.
                        double SlewRate = Math.Abs(nextSampleValue - previousSampleValue) / ((NextSampleTime - CurrentSampleTime) * 1000);
                        SR += SlewRate;

                        // The out values track the smallest and largest per-pair rate.
                        minSlewRate = Math.Min(minSlewRate, SlewRate);
                        maxSlewRate = Math.Max(maxSlewRate, SlewRate);

                        count++;

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ":: Count " + (k + 1).ToString() + " ,currentSampleValue : " + nextSampleValue.ToString() + ",nextSampleValue : " + previousSampleValue.ToString() + ", currentSampleTime : " + CurrentSampleTime.ToString() + " , nextSampleTime : " + NextSampleTime.ToString() + " ,currSlewRate : " + SlewRate.ToString(), DebLogIdentifier.NONE);


                    }
                    else if (CurrentSampleData.TimeStamp > qdEndTime)
                    {
                        // Past the window end no later chunk can qualify, so the scan stops.
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                // On failure the return value becomes 0 while the out values keep whatever the
                // loop had reached, possibly still double.MaxValue and double.MinValue.
                slewRate = 0;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, " RTDataManager -->>  GetSlewRate() -->> " + ex, DebLogIdentifier.NONE);
            }
            return slewRate;
        }

        /// <summary>
        /// Public slew-rate entry: selects QD chunks in the time window, narrows them by voltage,
        /// then measures the rate; returns -1 when the voltage filter rejects the data.
        /// </summary>
        public double GetSlewRateUsingQDData(int channelNumber, double startTime, double timeIntervalInSeconds, out double minSlewRate, out double maxSlewRate)
        {
            double slewRate = 0;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "StartTime : " + startTime.ToString() + ",timeIntervalInSeconds " + timeIntervalInSeconds.ToString(), DebLogIdentifier.NONE);

            bool IsRising = false;

            // These zeros are what the caller sees when the method returns -1; otherwise the
            // private helper overwrites them.
            minSlewRate = 0;
            maxSlewRate = 0;
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);

            long qdEndTime = startClockTick + timeInterval;

            double MinVolt = 0.0;
            double MaxVolt = 0.0;


            List<RTDataChunk> Qdtempstore = new List<RTDataChunk>();
            List<RTDataChunk> Qdtempstore_withInRange = new List<RTDataChunk>();


            // Besides the chunk list, this call reports the edge direction and the voltage span
            // through out parameters, and those feed the voltage filter.
            Qdtempstore = TakeAllQDSamples_WithinTime(channelNumber, startClockTick, qdEndTime, out IsRising, out MinVolt, out MaxVolt);

            Qdtempstore_withInRange = TakeAllQDSamples_WithinVoltage(channelNumber, Qdtempstore, MinVolt, MaxVolt, IsRising);

            if (Qdtempstore_withInRange == null)
            {
                // -1 marks data whose rising voltage spread was under 2, as decided in
                // TakeAllQDSamples_WithinVoltage.
                return -1;
            }

            // The full tick window is passed again because the pair loop filters chunks by
            // timestamp a second time.
            slewRate = getSlewRateUsingQDData(channelNumber, startClockTick, timeInterval, Qdtempstore_withInRange, out minSlewRate, out maxSlewRate);

            return slewRate;
        }


        public double GetValueAtTime(int channelNumber, double timeInSeconds)
        {
            long clockTick = GetTicksForTime(timeInSeconds);
            // Goes through the tick overload with bwithABS left at true, and so also waits in
            // CheckIfADCDataRead.
            return GetValueAtTime(channelNumber, clockTick);
        }

        /// <summary>
        /// Logs TimeStamp, TicksPerSample and ValidSampleCount of the first three chunks and of the
        /// last chunk in AdcDataStore; nothing is returned.
        /// </summary>
        public void GetLSADCData()
        {
            string debugMessage = "StreamStSpData_LA\n";
            try
            {
                if (AdcDataStore != null)
                {
                    if (AdcDataStore.Count != 0)
                    {
                        // The last chunk is always appended, so with one chunk index 0 appears
                        // twice and with two chunks index 1 appears twice.
                        if (AdcDataStore.Count > 0)
                            debugMessage += string.Format("TimeStamp {0}, TicksPerSample {1}, ValidSample {2}\n", AdcDataStore[0].TimeStamp, AdcDataStore[0].TicksPerSample, AdcDataStore[0].ValidSampleCount);
                        if (AdcDataStore.Count > 1)
                            debugMessage += string.Format("TimeStamp {0}, TicksPerSample {1}, ValidSample {2}\n", AdcDataStore[1].TimeStamp, AdcDataStore[1].TicksPerSample, AdcDataStore[1].ValidSampleCount);
                        if (AdcDataStore.Count > 2)
                            debugMessage += string.Format("TimeStamp {0}, TicksPerSample {1}, ValidSample {2}\n", AdcDataStore[2].TimeStamp, AdcDataStore[2].TicksPerSample, AdcDataStore[2].ValidSampleCount);
                        debugMessage += string.Format("TimeStamp {0}, TicksPerSample {1}, ValidSample {2}\n", AdcDataStore[AdcDataStore.Count - 1].TimeStamp, AdcDataStore[AdcDataStore.Count - 1].TicksPerSample, AdcDataStore[AdcDataStore.Count - 1].ValidSampleCount);
                    }
                    else
                    {
                        debugMessage += "m_AdcDataStore count is 0";
                    }
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, debugMessage ?? "", DebLogIdentifier.NONE);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("{0} - {1}",MethodInfo.GetCurrentMethod().Name, ex), DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Returns the decoded channel value at a tick, linearly interpolated between two
        /// neighbouring raw samples; returns -1 when the data never arrives and 0 when the chunk or
        /// channel is missing or an exception occurs.
        /// </summary>
        public double GetValueAtTime(int channelNumber, long clockTick, bool bwithABS = true)
        {
            double measuredValue = 0; // default return value

            try
            {
                // Blocks until acquisition has moved past clockTick, or the retry limit is
                // reached.
                if (CheckIfADCDataRead(clockTick))
                {
                    int index = GetDataChunkIndex(clockTick);


                    // A negative index leaves the result at 0 without any log entry.
                    if (index >= 0)
                    {
                        // We have the data chunk using index

                        RTDataChunk retRTDataChunk = AdcDataStore[index];
                        if (retRTDataChunk.ChannelInfo.ContainsKey(channelNumber))
                        {

                            //Calculate interpolated value

                            List<ushort> sampleVals = retRTDataChunk.ChannelInfo[channelNumber].Data;

                            //update the sample between the sample interval
                            double newPosition = (clockTick - retRTDataChunk.TimeStamp) / (m_TicksPer100Samples / 100);
                            // Both operands are integers, so the division already truncates; with
                            // 10 ticks per sample and clockTick 25 ticks after the chunk start,
                            // the position is 2 and the lost 0.5 comes back through interpolation.
                            int sampleValPosition = (int)Math.Floor(newPosition);

                            int sampleVal2Position = sampleValPosition + 1; //for take 2 samples for calculation
                            long timestamp1 = retRTDataChunk.TimeStamp + ((m_TicksPer100Samples / 100) * sampleValPosition);
                            // Example continued: samples 2 and 3 sit at the chunk TimeStamp plus
                            // 20 and plus 30 ticks.
                            long timestamp2 = retRTDataChunk.TimeStamp + ((m_TicksPer100Samples / 100) * sampleVal2Position);

                            double sampleOne = 0;
                            {
                                if (sampleValPosition < sampleVals.Count())
                                {
                                    // A tick before the chunk start gives a negative position, and
                                    // the chunk's last sample is used instead.
                                    if (sampleValPosition < 0)
                                    {
                                        sampleOne = sampleVals[sampleVals.Count() - 1];
                                    }
                                    else
                                    {
                                        // Positions beyond the chunk length fall to the else
                                        // branch and also use the last sample.
                                        sampleOne = sampleVals[sampleValPosition];
                                    }
                                }
                                else
                                {
                                    //Based on fixed time increments. 
                                    sampleOne = sampleVals[(sampleVals.Count() - 1)];
                                }
                            }
                            double sampleTwo = 0;
                            {
                                if (sampleVal2Position < sampleVals.Count())
                                {
                                    // The second sample is the next one in the same chunk when it
                                    // exists.
                                    sampleTwo = sampleVals[sampleVal2Position];
                                }
                                else
                                {
                                    // Otherwise it comes from the following chunk; example: with
                                    // 10 samples and position 9, position 10 maps to index 0 of
                                    // the next chunk.
                                    int _2ndSampleValPosition = sampleVal2Position - sampleVals.Count();
                                    if ((_2ndSampleValPosition < 0) || (_2ndSampleValPosition > sampleVals.Count()))
                                    {
                                        // A negative or too large offset is pulled back to the
                                        // last index of the current chunk's length.
                                        _2ndSampleValPosition = sampleVals.Count() - 1;
                                    }
                                    // When the found chunk is the last one in the store, index + 1
                                    // throws and the catch makes the result 0; a next chunk
                                    // without this channel throws the same way.
                                    RTDataChunk retSecondRTDataChunk = AdcDataStore[index + 1];
                                    List<ushort> sampleSecondVals = retSecondRTDataChunk.ChannelInfo[channelNumber].Data;
                                    if (sampleSecondVals.Count <= _2ndSampleValPosition)
                                    {
                                        // Keeps the index inside the next chunk, which may hold
                                        // fewer samples than the current one.
                                        _2ndSampleValPosition = sampleSecondVals.Count - 1;
                                    }

                                    sampleTwo = sampleSecondVals[_2ndSampleValPosition];
                                }
                            }

                            // The interpolated raw value is truncated to int before decoding, so
                            // fractions of a raw count are dropped.
                            int readVal = (int)GetInterpolatedValue(clockTick, timestamp1, timestamp2, sampleOne, sampleTwo);

                            measuredValue = Decode12BitADCValue(channelNumber, readVal, bwithABS);

                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "GRLRTDataManager - GetValueAtTime(): Requied Channel data not found, channel number : " + channelNumber.ToString(), DebLogIdentifier.NONE);
                        }
                    }
                }
                else
                {
                    // -1 means the data up to clockTick never arrived before the retry limit.
                    return -1;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "GRLRTDataManager - GetValueAtTime(): " + ex, DebLogIdentifier.NONE);
            }
            return measuredValue;
        }

        /// <summary>
        /// Mean of one GetValueAtTime read per sample period over [startClockTick, startClockTick +
        /// timeInterval); readings of -1 or 0 from missing data are averaged in.
        /// </summary>
        public double GetAverageValue(int channelNumber, long startClockTick, long timeInterval, bool bWithABS = true)
        {
            double averagevalue = 0; // default return value

            double value = 0;
            double counter = 0;
            long currentClockTick = startClockTick;
            while (currentClockTick < (startClockTick + timeInterval))
            {
                value += GetValueAtTime(channelNumber, currentClockTick, bWithABS);

                // Example: with 10 ticks per sample and a 30-tick interval, reads happen at start,
                // start + 10 and start + 20, so counter ends at 3.
                currentClockTick += m_TicksPer100Samples / 100;
                counter++;
            }

            // With a zero or negative interval no read happens and 0 / 0 gives NaN.
            averagevalue = value / counter;

            return averagevalue;
        }

        /// <summary>The interval given as the delay after startTime.</summary>
        public double GetAverageValue(int channelNumber, double startTime, double? delay) => GetAverageValue(channelNumber, startTime, delay ?? 0.0);

        public double GetAverageValue(int channelNumber, double startTime, double timeIntervalInSeconds, bool bWithABS = true)
        {
            long startClockTick = GetTicksForTime(startTime);
            // A negative interval is taken as its size, so the average always runs forward from
            // startTime.
            timeIntervalInSeconds = Math.Abs(timeIntervalInSeconds);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);

            return GetAverageValue(channelNumber, startClockTick, timeInterval, bWithABS);
        }

        /// <summary>
        /// Unlike the overload above, the interval is not made absolute here; a negative value
        /// gives no reads, so NaN is returned and both bounds come back as -1.
        /// </summary>
        public double GetAverageValue(int channelNumber, double startTime, double timeIntervalInSeconds, out double minValue, out double maxValue, bool bWithAbs = true)
        {
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);

            return GetAverageValue(channelNumber, startClockTick, timeInterval, out minValue, out maxValue, bWithAbs);

        }

        //Q82-2648 Min Max Values when Sweep = StSp
        public double GetAverageValue(int channelNumber, long startClockTick, long timeInterval, out double minValue, out double maxValue, bool bWithAbs = true)
        {
            // Like the plain tick average but also tracks the lowest and highest reading, and lets
            // 0 mean the start of the store or the rest of the stored data.
            double averagevalue = 0; // default return value

            minValue = double.MaxValue;
            maxValue = double.MinValue;

            double value = 0;
            double counter = 0;
            if (startClockTick == 0)
            {
                // A start tick of 0 means the first chunk's timestamp; an empty store leaves it at
                // 0.
                if (AdcDataStore.Count > 0) startClockTick = AdcDataStore.First().TimeStamp;
            }

            if (timeInterval == 0)
            {
                // An interval of 0 means up to the last chunk's timestamp.
                if (AdcDataStore.Count > 0) timeInterval = AdcDataStore.Last().TimeStamp - startClockTick;
            }

            long currentClockTick = startClockTick;
            while (currentClockTick < (startClockTick + timeInterval))
            {
                double val = GetValueAtTime(channelNumber, currentClockTick, bWithAbs);
                minValue = Math.Min(minValue, val);
                maxValue = Math.Max(maxValue, val);
                value += val;

                currentClockTick += m_TicksPer100Samples / 100;
                counter++;
            }

            // If no reads happened, the untouched extremes are reported as -1 while the average is
            // NaN.
            if (minValue == double.MaxValue) minValue = -1;
            if (maxValue == double.MinValue) maxValue = -1;
            averagevalue = value / counter;

            return averagevalue;

        }


        /// <summary>
        /// Scans forward one sample period at a time and returns the first reading inside
        /// [minLimit, maxLimit] inclusive; if none qualifies, the last reading taken is returned
        /// rather than -1.
        /// </summary>
        public double GetVoltageValueWithinLimits(int channelNumber, double startTime, double timeIntervalInSeconds, double minLimit, double maxLimit, bool bWithAbs = true)
        {
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(Math.Abs(timeIntervalInSeconds));

            double val = -1;

            // An interval that converts to zero ticks or fewer returns -1 without any read.
            if (timeInterval <= 0) return val;

            for (long currentClockTick = startClockTick; currentClockTick < startClockTick + timeInterval; currentClockTick += m_TicksPer100Samples / 100)
            {
                val = GetValueAtTime(channelNumber, currentClockTick, bWithAbs);
                if (val >= minLimit && val <= maxLimit)
                {
                    break;
                }
            }
            return val;
        }

        /// <summary>
        /// Averages every decoded QD sample of the channel in chunks whose timestamp lies in the
        /// inclusive window, reporting the sample extremes through the out values.
        /// </summary>
        public double GetAverageQdValue(int channelNumber, double startTime, double timeIntervalInSeconds, out double minValue, out double maxValue)
        {
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);

            double averagevalue = 0; // default return value

            minValue = double.MaxValue;
            maxValue = double.MinValue;

            double value = 0;
            double counter = 0;

            try
            {
                long qdEndTime = startClockTick + timeInterval;

                // The last stored QD chunk is never examined because of the Count - 1 bound.
                for (int k = 0; k < QdDataStore.Count - 1; k++)
                {
                    RTDataChunk QdData = QdDataStore[k];

                    if (QdData.TimeStamp >= startClockTick && QdData.TimeStamp <= qdEndTime && QdData.ChannelInfo.ContainsKey(channelNumber))
                    {
                        // Unlike the slew-rate path, every sample in the chunk counts, not only
                        // the first.
                        foreach (var item in QdData.ChannelInfo[channelNumber].Data)
                        {
                            int sample = item;

                            var qdVal = Decode12BitADCValue(channelNumber, sample);

                            minValue = Math.Min(minValue, qdVal);
                            maxValue = Math.Max(maxValue, qdVal);

                            value += qdVal;
                            counter++;
                        }
                    }
                    else if (QdData.TimeStamp > qdEndTime)
                    {
                        // QdDataStore is assumed time ordered, so the first chunk past the window
                        // ends the scan.
                        break;
                    }
                }

                // No matching samples gives 0 / 0 = NaN, and the out values stay at
                // double.MaxValue and double.MinValue.
                averagevalue = value / counter;

            }
            catch (Exception ex)
            {
                // On an exception the average becomes 0, but the out values keep what the loop had
                // reached.
                averagevalue = 0;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "GRLRTDataManager - GetAverageQdValue(): " + ex, DebLogIdentifier.NONE);
            }

            return averagevalue;
        }

        // When using GetEdgeList function with start values as "0" and end values as "0",the default edge list will be for the 
        // whole range of data

        public RTDataMeasInfo GetEdgeList(int channelNumber, double startTime, double timeIntervalInSeconds, Edge edgeRef)
        {
            // Converts seconds to ticks; zeros pass through and are expanded to the whole stored
            // range in UpdateEdgeList.
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);

            RTDataMeasInfo edgeObj = UpdateEdgeList(channelNumber, startClockTick, timeInterval, edgeRef);

            return edgeObj;

        }

        //
        // When using GetEdgeList function with start values as "0" and end values as "0",the default edge list will be for the 
        // whole range of data
        public RTDataMeasInfo UpdateEdgeList(int chNum, long startClockTick, long timeInterval, Edge edgeRef)
        {
            // Steps through the range one sample period at a time, records min, max and average
            // voltage, and adds an EdgeData each time the signal crosses Reference and then
            // reaches the far reference level.
            RTDataMeasInfo edgeObj = new RTDataMeasInfo();

            try
            {
                // With an empty store First() below throws; the catch logs it, and edgeObj comes
                // back with no edges and VoltMin and VoltMax still at double.MaxValue and
                // double.MinValue.
                if (AdcDataStore.Count < 0) return edgeObj;

                double dLowRef = 0;
                double dHighRef = 0;
                double dThresholdRef = 0;

                dLowRef = edgeRef.LowRef;
                dThresholdRef = edgeRef.Reference;
                dHighRef = edgeRef.HighRef;

                double time = 0;
                edgeObj.VoltMin = double.MaxValue;
                edgeObj.VoltMax = double.MinValue;
                double totValue = 0;
                double counter = 0;

                long firstSampleStamp = AdcDataStore.First().TimeStamp;
                long lastSampleStamp = AdcDataStore.Last().TimeStamp;

                //if u want to get default start clock tick and time interval
                if (startClockTick == 0) startClockTick = firstSampleStamp;
                // A zero interval means up to the last chunk's timestamp, measured from the
                // possibly defaulted start.
                if (timeInterval == 0) timeInterval = lastSampleStamp - startClockTick;

                //if u pass some wrong values to start ticks and time interval otherwise return 
                if (startClockTick < (firstSampleStamp)) startClockTick = firstSampleStamp;
                // Out-of-range arguments are clamped to the stored data instead of being rejected.
                if (timeInterval > (lastSampleStamp - startClockTick)) timeInterval = (lastSampleStamp - startClockTick);

                // lastEdge holds the edge expected next: RISING after a sample below LowRef,
                // FALLING after one above HighRef; NO_EDGE until either has happened.
                EdgeType lastEdge = EdgeType.NO_EDGE;

                //when crossover found
                bool isCrossOver = false;
                // previous measured value 
                double previousMeasValue = 0;

                double firstValueAtEdge = 0;
                double lastValueAtEdge = 0;
                // Readings always use absolute decoding here.
                bool bwithAbs = true;

                long i = startClockTick;
                while (i < (startClockTick + timeInterval))
                {
                    double measVal = GetValueAtTime(chNum, i, bwithAbs);

                    edgeObj.VoltMin = Math.Min(measVal, edgeObj.VoltMin);
                    edgeObj.VoltMax = Math.Max(measVal, edgeObj.VoltMax);
                    // calculate voltage levels ( min,max,ave)
                    totValue += measVal;
                    // The tick is advanced before the edge checks, so a stored edge time is one
                    // sample period after the read that crossed.
                    i += (m_TicksPer100Samples / 100);
                    counter++;

                    // Example with LowRef 0.8, Reference 1.5, HighRef 2.5: readings 0.2, 1.0, 1.7,
                    // 2.6 arm RISING at 0.2, note the crossing at 1.7 and add the rising edge when
                    // 2.6 is read.
                    if (lastEdge == EdgeType.RISING && (measVal) >= dThresholdRef)
                    {
                        if ((!isCrossOver))
                        {

                            //store edge time stamp region
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.RISING)
                            {
                                // time stays 0, so the edge position is a tick count, not seconds.
                                firstValueAtEdge = i + time;
                            }
                            isCrossOver = true;
                        }

                        // Reaching HighRef completes the rising edge and arms detection of the
                        // next falling edge.
                        if ((measVal) >= dHighRef)
                        {
                            lastEdge = EdgeType.FALLING;

                            if (edgeRef.Type == EdgeType.BOTH || (edgeRef.Type == EdgeType.RISING && isCrossOver))
                            {
                                // The stored time is the first threshold crossing, not the moment
                                // HighRef was reached.
                                edgeObj.EdgeList.Add(new EdgeData(firstValueAtEdge, EdgeType.RISING));
                            }

                            isCrossOver = false;

                        }

                        // This compares the two reference levels, not the sample: when Reference
                        // is at or below LowRef the crossing flag clears on every such sample, so
                        // the stored crossing time moves to each later sample until HighRef is
                        // reached.
                        if ((dThresholdRef) <= dLowRef)
                        {
                            // case when detected a rising edge previously and falling edge now
                            isCrossOver = false;
                        }
                    }
                    else if (lastEdge == EdgeType.FALLING && (measVal) <= dThresholdRef)
                    {
                        // Falling mirror of the rising branch: the first sample at or below
                        // Reference records the crossing tick.
                        if (!isCrossOver)
                        {
                            //store edge time stamp region
                            if (edgeRef.Type == EdgeType.BOTH || edgeRef.Type == EdgeType.FALLING)
                            {
                                lastValueAtEdge = i + time;
                            }
                            isCrossOver = true;
                        }

                        // Reaching LowRef completes the falling edge and arms detection of the
                        // next rising edge.
                        if ((measVal) <= dLowRef)
                        {
                            lastEdge = EdgeType.RISING;

                            if (edgeRef.Type == EdgeType.BOTH || (edgeRef.Type == EdgeType.FALLING && isCrossOver))
                            {
                                edgeObj.EdgeList.Add(new EdgeData(lastValueAtEdge, EdgeType.FALLING));

                            }

                            isCrossOver = false;
                        }

                        // Only possible when Reference is at or above HighRef; the crossing flag
                        // then clears and the stored falling time keeps moving forward.
                        if ((measVal) >= dHighRef)
                        {
                            // case when detected a falling edge previously and rising edge now
                            isCrossOver = false;
                        }
                    }
                    else
                    {
                        // A reading that drops back under LowRef before a rising edge completes
                        // re-arms RISING and discards the crossing noted so far; above HighRef
                        // does the same for FALLING.
                        if ((measVal) < dLowRef)
                        {
                            lastEdge = EdgeType.RISING;
                            isCrossOver = false;
                        }
                        else if ((measVal) > dHighRef)
                        {
                            lastEdge = EdgeType.FALLING;
                            isCrossOver = false;
                        }
                    }


                    previousMeasValue = measVal;
                }
                // No reads leave counter at 0, so VoltAvg becomes NaN.
                edgeObj.VoltAvg = totValue / counter;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "RTDataManager->UpdateEdgeList() " + ex, DebLogIdentifier.NONE);
            }
            return edgeObj;
        }

        /// <summary>
        /// The same reads on the channel that carries the device's quantity (see RTDeviceType).
        /// </summary>
        public double GetAverageValue(RTDeviceType device, double startTime, double timeIntervalInSeconds, bool bWithABS = true)
        {
            return GetAverageValue((int)device, startTime, timeIntervalInSeconds, bWithABS);
        }

        public double GetAverageValue(RTDeviceType device, double startTime, double timeIntervalInSeconds, out double minValue, out double maxValue, bool bWithAbs = true)
        {
            return GetAverageValue((int)device, startTime, timeIntervalInSeconds, out minValue, out maxValue, bWithAbs);
        }

        /// <summary>
        /// The same reads on a channel named by its LSADC_Channel member, or by its RTDataType.
        /// </summary>
        public double GetAverageValue(LSADC_Channel channel, double startTime, double timeIntervalInSeconds, bool bWithABS = true)
        {
            return GetAverageValue((int)channel, startTime, timeIntervalInSeconds, bWithABS);
        }

        public double GetAverageValue(LSADC_Channel channel, double startTime, double timeIntervalInSeconds, out double minValue, out double maxValue, bool bWithAbs = true)
        {
            return GetAverageValue((int)channel, startTime, timeIntervalInSeconds, out minValue, out maxValue, bWithAbs);
        }

        public long GetClockTickForValue(LSADC_Channel channel, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            return GetClockTickForValue((int)channel, startTime, timeIntervalInSeconds, thresholdValue, isRisingEdge);
        }

        public double GetAverageValue(uint channelNumber, double startTime, double timeIntervalInSeconds, out double minValue, out double maxValue, bool bWithAbs = true)
        {
            return GetAverageValue((int)channelNumber, startTime, timeIntervalInSeconds, out minValue, out maxValue, bWithAbs);
        }

        public long GetClockTickForValue_InReverse(uint channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue)
        {
            return GetClockTickForValue_InReverse((int)channelNumber, startTime, timeIntervalInSeconds, thresholdValue);
        }

        public double GetValueAtTime(uint channelNumber, double timeInSeconds)
        {
            return GetValueAtTime((int)channelNumber, timeInSeconds);
        }

        public long GetClockTickForValue(uint channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            return GetClockTickForValue((int)channelNumber, startTime, timeIntervalInSeconds, thresholdValue, isRisingEdge);
        }

        /// <summary>
        /// With no interval the average is the value at startTime.
        /// </summary>
        public double GetAverageValue(int channelNumber, double startTime)
        {
            return GetValueAtTime(channelNumber, startTime);
        }

        public long GetClockTickForValue(LSADC_Channel channel, double startTime, double timeIntervalInSeconds, double thresholdValue)
        {
            return GetClockTickForValue((int)channel, startTime, timeIntervalInSeconds, thresholdValue);
        }

        public double GetAverageValue(RTDataType dataType, double startTime, double timeIntervalInSeconds, bool bWithABS = true)
        {
            return GetAverageValue((int)dataType, startTime, timeIntervalInSeconds, bWithABS);
        }

        /// <summary>
        /// With no edge given, the crossing looked for is the one that leaves the side the channel
        /// starts on: rising when the value at startTime is below the threshold, else falling.
        /// </summary>
        public long GetClockTickForValue(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue)
        {
            // A reading of -1 from data that never arrived counts as below a positive threshold
            // and selects a rising search.
            bool isRisingEdge = GetValueAtTime(channelNumber, GetTicksForTime(startTime), true) < thresholdValue;
            return GetClockTickForValue(channelNumber, startTime, timeIntervalInSeconds, thresholdValue, isRisingEdge);
        }

        public long GetClockTickForValue(RTDeviceType device, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            return GetClockTickForValue((int)device, startTime, timeIntervalInSeconds, thresholdValue, isRisingEdge);
        }

        public long GetClockTickForValue(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            long startClockTick = GetTicksForTime(startTime);
            long timeInterval = GetTicksForTime(timeIntervalInSeconds);


            return GetClockTickForValue(channelNumber, startClockTick, timeInterval, thresholdValue, isRisingEdge);

        }

        /// <summary>
        /// Scans forward from one sample period after the start and returns the first tick whose
        /// reading is strictly beyond the threshold and has moved further in the chosen direction
        /// than the previous reading; -1 if none.
        /// </summary>
        public long GetClockTickForValue(int channelNumber, long startClockTick, long timeInterval, double thresholdValue, bool isRisingEdge)
        {
            if (startClockTick == 0)
            {
                // Zero start and zero interval default to the first chunk timestamp and the span
                // up to the last one, as in the average overloads.
                if (AdcDataStore.Count > 0) startClockTick = AdcDataStore.First().TimeStamp;
            }

            if (timeInterval == 0)
            {
                if (AdcDataStore.Count > 0) timeInterval = AdcDataStore.Last().TimeStamp - startClockTick;
            }

            long crosOverPoint = -1; // default return value


            long incrementTick = m_TicksPer100Samples / 100;

            // An average over one sample period is a single read, so this equals the reading at
            // startClockTick.
            double measuredValue = GetAverageValue(channelNumber, startClockTick, incrementTick, true); // first point
            for (long i = (startClockTick + incrementTick); i < (startClockTick + timeInterval); i += incrementTick)
            {
                double value = GetValueAtTime(channelNumber, i, true);
                if (isRisingEdge)
                {
                    // Example rising with threshold 3: readings 1, 2, 3.5 return the tick of 3.5;
                    // a signal already above 3 returns at the first reading that is still higher
                    // than the one before.
                    if ((thresholdValue < value) && (measuredValue < value))
                    {
                        return i;
                    }
                }
                else
                {
                    if ((thresholdValue > value) && (measuredValue > value))
                    {
                        return i;
                    }
                }

                measuredValue = value;
            }


            // -1 when no reading in the interval passes the test.
            return crosOverPoint;
        }

        /// <summary>
        /// With no edge given, the crossing looked for is the one that leaves the side the channel
        /// is on at startTime, going backwards: rising when that value is below the threshold.
        /// </summary>
        public long GetClockTickForValue_InReverse(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue)
        {
            bool isRisingEdge = GetValueAtTime(channelNumber, GetTicksForTime(startTime), true) < thresholdValue;
            return GetClockTickForValue_InReverse(channelNumber, startTime, timeIntervalInSeconds, thresholdValue, isRisingEdge);
        }

        /// <summary>
        /// A null direction is treated the same as false, so it searches as a falling edge.
        /// </summary>
        public long GetClockTickForValue_InReverse(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool? isIncremental)
            => GetClockTickForValue_InReverse(channelNumber, startTime, timeIntervalInSeconds, thresholdValue, isIncremental == true);

        public long GetClockTickForValue_InReverse(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            try
            {
                long startClockTick = GetTicksForTime(startTime);
                long timeInterval = GetTicksForTime(timeIntervalInSeconds);

                return GetClockTickForValue_InReverse(channelNumber, startClockTick, timeInterval, thresholdValue, isRisingEdge);
            }
            catch(Exception ex)
            {
                // Conversion failures are logged at DEBUG level and answered with -1.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "RTDataManager -> GetClockTickForValue_InReverse() " + ex, DebLogIdentifier.NONE);
            }

            return -1;
        }



        /// <summary>
        /// Scans backward from the start tick, one sample period at a time, and returns the first
        /// earlier tick whose reading is strictly beyond the threshold and beyond the reading one
        /// step later; -1 if none.
        /// </summary>
        public long GetClockTickForValue_InReverse(int channelNumber, long startClockTick, long timeInterval, double thresholdValue, bool isRisingEdge)
        {

            long crosOverPoint = -1; // default return value

            try
            {
                // An empty store has nothing to search and returns -1 at once.
                if (!(AdcDataStore.Count() > 0)) return crosOverPoint;
                // default start time and end time is defined
                if (startClockTick <= 0 || startClockTick > AdcDataStore.Last().TimeStamp)
                {
                    // A start at or below 0, or past the newest chunk, means searching back from
                    // the newest chunk.
                    startClockTick = AdcDataStore.Last().TimeStamp;
                }
                long minClickTickLimit = (startClockTick - timeInterval);
                // The lower limit itself is never read, because the loop stops while i >
                // minClickTickLimit.
                if (minClickTickLimit < 0) minClickTickLimit = 0;
                long incrementTick = m_TicksPer100Samples / 100;
                // One-period average, so a single read at the start tick serves as the first
                // comparison value.
                double measuredValue = GetAverageValue(channelNumber, startClockTick, incrementTick, true);

                for (long i = (startClockTick - incrementTick); i > minClickTickLimit; i -= incrementTick)
                {
                    double value = GetValueAtTime(channelNumber, i, true);
                    if (isRisingEdge)
                    {
                        // With rising selected, the earlier reading must exceed both the threshold
                        // and the later one, so going back from 2 past 2.5 to 3.5 with threshold 3
                        // returns the tick of 3.5.
                        if ((thresholdValue < value) && (measuredValue < value))
                        {
                            return i;
                        }
                    }
                    else
                    {
                        if ((thresholdValue > value) && (measuredValue > value))
                        {
                            return i;
                        }
                    }

                    measuredValue = value;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "RTDataManager -> GetClockTickForValue_InReverse()" + ex, DebLogIdentifier.NONE);
            }

            return crosOverPoint;
        }


        public double GetCurrentMaxADCTimeStamp()
        {
            // Reports the newest acquired ADC tick converted with GetTimeForTicks.
            return GetTimeForTicks(m_LastADCTimeStamp);
        }

        public bool CheckIfADCDataRead(double cclineTimeStampSeconds)
        {
            return CheckIfADCDataRead(GetTicksForTime(cclineTimeStampSeconds));
        }

        /// <summary>
        /// Waits until m_LastADCTimeStamp passes the requested tick; in offline mode it instead
        /// returns the EnableDebugMode flag of the common test configuration, false when none is
        /// stored.
        /// </summary>
        public bool CheckIfADCDataRead(long ccLineTimeStamp)
        {
            try
            {
                if (IsOfflineVal)
                {
                    bool EnableDebugMode = false;
                    C2MoiConfigurations.CommonTestConfiguration commonTestConfig = new C2MoiConfigurations.CommonTestConfiguration();
                    commonTestConfig = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C2_Common_TestConfiguration);
                    if (commonTestConfig != null)
                        EnableDebugMode = commonTestConfig.EnableDebugMode;
                    else
                        EnableDebugMode = false;
                    return EnableDebugMode;
                }

                long timeStamp = m_LastADCTimeStamp;
                int waitForTimeStampToUpgradeRetryCount = 0;

                // The loop ends only when m_LastADCTimeStamp is advanced from elsewhere or when
                // the stall count reaches m_retryCount.
                while (true)
                {
                    if (m_LastADCTimeStamp > ccLineTimeStamp)
                    {
                        waitForTimeStampToUpgradeRetryCount = 0;
                        break;
                    }
                    else if (timeStamp == m_LastADCTimeStamp)
                    {
                        // A poll counts as a stall only when the timestamp has not moved since the
                        // previous poll; the count is not reset when it moves, so stalls add up
                        // over the whole wait.
                        waitForTimeStampToUpgradeRetryCount++;
                    }
                    // One WaitFor(1000) between polls, so a failure takes at least m_retryCount
                    // such waits; the first poll is a stall unless data arrived meanwhile.
                    FWAppObj.FWHost.WaitFor(1000);
                    timeStamp = m_LastADCTimeStamp;

                    if (waitForTimeStampToUpgradeRetryCount >= m_retryCount)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "GRLRTDataManager - CheckIfADCDataRead(): " + ex, DebLogIdentifier.NONE);
            }

            // Reached after a successful wait and also after an exception, so errors report the
            // data as read.
            return true;

        }
        /// <summary>
        /// Waits until m_TotalCC_Cnt exceeds expectedCCPacketCnt, with the same offline shortcut,
        /// stall counting and one-wait polling as CheckIfADCDataRead.
        /// </summary>
        public bool CheckIfCCDataRead(int expectedCCPacketCnt)
        {
            bool isCCDataRead = false;
            try
            {
                if (IsOfflineVal)
                {
                    bool EnableDebugMode = false;
                    C2MoiConfigurations.CommonTestConfiguration commonTestConfig = new C2MoiConfigurations.CommonTestConfiguration();
                    commonTestConfig = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C2_Common_TestConfiguration);
                    if (commonTestConfig != null)
                        EnableDebugMode = commonTestConfig.EnableDebugMode;
                    else
                        EnableDebugMode = false;
                    return EnableDebugMode;
                }

                long totalCC_Cnt = m_TotalCC_Cnt;
                int timeoutCount = 0;
                while (true)
                {
                    // Strictly greater: a count equal to expectedCCPacketCnt keeps waiting.
                    if (m_TotalCC_Cnt > expectedCCPacketCnt)
                    {
                        isCCDataRead = true;
                        break;
                    }
                    else if (totalCC_Cnt == m_TotalCC_Cnt)
                    {
                        timeoutCount++;
                    }

                    FWAppObj.FWHost.WaitFor(1000);
                    totalCC_Cnt = m_TotalCC_Cnt;

                    if (timeoutCount >= m_retryCount)
                    {
                        isCCDataRead = false;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodInfo.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }

            // Exceptions also end here, so a failure reports the data as read.
            isCCDataRead = true;
            return isCCDataRead;
        }

        /// <summary>
        /// Straight-line interpolation between two timed samples; example: times 20 and 30 with
        /// values 100 and 200 give 150 at time 25; equal times return the mean of the two values
        /// instead of dividing by zero.
        /// </summary>
        private double GetInterpolatedValue(long newSampleTime, long previousSampleTime, long nextSampleTime, double previousSampleValue, double nextSampleValue)
        {
            if ((nextSampleTime - previousSampleTime) == 0)
            {
                return (previousSampleValue + nextSampleValue) / 2;
            }
            return previousSampleValue + ((newSampleTime - previousSampleTime) * (nextSampleValue - previousSampleValue)) / (nextSampleTime - previousSampleTime);
        }

    }
}
