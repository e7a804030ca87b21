/*
 * Measures one edge on the CC line signal, as the distance in sample indexes between its crossings
 * of a low and a high reference level. A caller sets LowRef_RF, HighRef_RF and AvgBitInterval
 * through the properties, since the constructor zeroes them. The CC line comes from the
 * constructor or the CCLine property. MeasureRiseOrFallTime then takes a sample window and finds
 * the edge direction from the level at its start. It scans forward for the two threshold
 * crossings, interpolates linearly between samples, and returns the gap between them. Failures
 * come back as a false result, and exceptions are logged through the host.
 */
using System;
using AppFrameWork;

using NorveVo;
using DPAuxDecoder;

namespace USB_PDModule
{
    /// <summary>
    /// The thresholds and bit interval stay as instance state across calls, so one instance can
    /// measure many edges with the same settings; nothing here resets them between calls.
    /// </summary>
    public class ElectricalTest
    {
        /// <summary>
        /// Only a quarter of this value is used, subtracted from a sample index to step back from
        /// an ambiguous start, so it is taken in sample units.
        /// </summary>
        double m_AvgBitInterval = 0;
        /// <summary>
        /// A start sample below this level marks a rising edge, and a rising measurement starts
        /// where the signal crosses it.
        /// </summary>
        double m_LowRef_RF = 0;
        /// <summary>
        /// A start sample above this level marks a falling edge, and a falling measurement starts
        /// where the signal drops through it.
        /// </summary>
        double m_HighRef_RF = 0;

        /// <summary>
        /// Every sample read goes through this signal. If it is still null when measuring, the
        /// resulting exception is caught and logged, and the method returns false.
        /// </summary>
        USB_PDCCLine m_CCLine = null;

        /// <summary>
        /// Used only to log exceptions caught in MeasureRiseOrFallTime.
        /// </summary>
        AppFrameWork.Host HostRef = null; 

        /// <summary>
        /// sig may be null here and assigned later through CCLine. The three settings start at zero
        /// and must be set before a measurement means anything.
        /// </summary>
        public ElectricalTest(AppFrameWork.Host objHost, USB_PDCCLine sig = null)
        {
            HostRef = objHost;
            m_CCLine = sig;
            m_LowRef_RF = 0;
            m_HighRef_RF = 0;
            m_AvgBitInterval = 0;

        }

        #region Properties

        /// <summary>
        /// Replacing the signal affects later calls only; the thresholds and bit interval are kept.
        /// </summary>
        public USB_PDCCLine CCLine
        {
            get { return m_CCLine; }
            set { m_CCLine = value; }
        }

        public double AvgBitInterval
        {
            get { return m_AvgBitInterval; }
            set { m_AvgBitInterval = value; }
        }

        public double LowRef_RF
        {
            get { return m_LowRef_RF; }
            set {m_LowRef_RF = value; }

        }

        public double HighRef_RF 
        {
            get { return m_HighRef_RF; }
            set {m_HighRef_RF = value;}
        }

        #endregion


        #region Public Method

        /// <summary>
        ///     Method to measure Rise and Fall Time Value
        /// </summary>
        public bool MeasureRiseOrFallTime(
            long stIndex,
            long spIndex,
            out bool IsRiseTime,
            out double measValue)
        {
            // Starts as success, and each failure path clears it. measValue stays 0 unless both
            // crossings are found.
            bool processStatus = true;
            IsRiseTime = true;
            measValue = 0;

            try
            {
                // The scans treat spIndex as exclusive, so it must lie after stIndex and inside
                // the record; otherwise the call fails without reading any samples.
                if (spIndex > stIndex && spIndex < m_CCLine.RecordLength)
                {
                    double processVal;
                    //At start, check sample is below low-ref or above high-ref
                    processVal = m_CCLine.Signal.GetSafeData(stIndex);
                    // The direction comes from where the edge starts: below the low reference it
                    // can only rise, and above the high reference it can only fall.
                    if (processVal < m_LowRef_RF)
                    {
                        IsRiseTime = true;
                    }
                    else if (processVal > m_HighRef_RF)
                    {
                        IsRiseTime = false;
                    }
                    else
                    {
                        //Let us check sample 25% of Average bit interval earlier current-index
                        long adjust = (long)(0.25 * m_AvgBitInterval);
                        // The cast truncates: an average bit interval of 10 gives 2.5, so adjust =
                        // 2. With stIndex = 1 the index would be -1, and it is clamped to 0.
                        long index = stIndex - adjust;
                        if (index < 0) index = 0;

                        // The scans then start from this earlier sample, so the window widens
                        // backwards and can catch an edge that had already begun at the original
                        // stIndex.
                        stIndex = index;
                        processVal = m_CCLine.Signal.GetSafeData(stIndex);
                        // If this earlier sample also lies between the references, the call fails
                        // and IsRiseTime keeps its initial true.
                        if (processVal < m_LowRef_RF)
                        {
                            IsRiseTime = true;
                        }
                        else if (processVal > m_HighRef_RF)
                        {
                            IsRiseTime = false;
                        }
                        else
                        {
                            //Can't help, let us rise an error
                            processStatus = false;
                        }
                    }


                    if (processStatus == true)
                    {
                        // The crossing positions are doubles so that interpolated crossings keep
                        // their sub-sample resolution.
                        double val = 0;
                        double idx_Lo = 0;
                        double idx_Hi = 0;
                        bool IsLoFound = false;
                        bool IsHiFound = false;
                        if (IsRiseTime)
                        {
                            //For Rise Time Section
                            for (long ix = stIndex; ix < spIndex; ix++)
                            {
                                val = m_CCLine.Signal.GetSafeData(ix);
                                // The low crossing is searched for first, and only once it is set
                                // does the else branch look for the high one. Both therefore
                                // cannot come from the same sample, and the high crossing lies at
                                // least one sample later.
                                if (IsLoFound == false)
                                {
                                    if (val >= m_LowRef_RF)
                                    {
                                        // An exact hit on the reference needs no interpolation.
                                        if (val == m_LowRef_RF)
                                            idx_Lo = ix;
                                        else
                                        {
                                            if (ix > 0)
                                            {
                                                long prevIx = ix - 1;
                                                double prevVal = m_CCLine.Signal.GetSafeData(prevIx);

                                                // Linear interpolation between the previous and
                                                // current sample gives a fractional index for the
                                                // low-ref crossing. For example, with prevVal = 0.2,
                                                // val = 0.6 and a low ref of 0.3, intp = 0.25, so
                                                // with ix = 11 the crossing sits at 10.25.
                                                double intp = (m_LowRef_RF - prevVal) / (val - prevVal);
                                                // Equal neighbouring samples make the divisor zero
                                                // and give infinity or NaN. NaN fails intp > 0, so
                                                // both cases, and any fraction outside (0, 1), fall
                                                // back to the whole index ix.
                                                if (double.IsInfinity(intp) == false && intp > 0 && intp < 1)
                                                {
                                                    // ix - prevIx is always 1, so this amounts to prevIx
                                                    // + intp.
                                                    idx_Lo = prevIx + (intp * (ix - prevIx));
                                                }
                                                else
                                                {
                                                    idx_Lo = ix;
                                                }
                                            }
                                            else
                                            {
                                                // Sample 0 has no predecessor to interpolate
                                                // against, so the crossing is placed on the index
                                                // itself.
                                                idx_Lo = ix;
                                            }
                                        }
                                        IsLoFound = true;
                                    }
                                }
                                else if (IsHiFound == false)
                                {
                                    if (val >= m_HighRef_RF)
                                    {
                                        if (val == m_HighRef_RF)
                                            idx_Hi = ix;
                                        else
                                        {
                                            if (ix > 0)
                                            {
                                                long prevIx = ix - 1L;
                                                double prevVal = m_CCLine.Signal.GetSafeData(prevIx);

                                                // Same interpolation against the high reference. For
                                                // example, prevVal = 0.6 and val = 1.0 with a high
                                                // ref of 0.9 give intp = 0.75, so with ix = 15,
                                                // idx_Hi = 14.75.
                                                double intp = (m_HighRef_RF - prevVal) / (val - prevVal);
                                                if (double.IsInfinity(intp) == false && intp > 0 && intp < 1)
                                                {
                                                    idx_Hi = prevIx + (intp * (ix - prevIx));
                                                }
                                                else
                                                {
                                                    idx_Hi = ix;
                                                }
                                            }
                                            else
                                            {
                                                idx_Hi = ix;
                                            }
                                        }
                                        //Ok We found High Ref
                                        IsHiFound = true;
                                        // Stopping at the first high crossing means any later
                                        // edges inside the window are ignored.
                                        break;
                                    }
                                }
                            }
                            // The result is in sample indexes, not seconds. For example, idx_Lo =
                            // 10.25 and idx_Hi = 14.75 give 4.5. The call fails if the window ends
                            // before the high crossing.
                            if (IsLoFound == true && IsHiFound == true)
                                measValue = (idx_Hi - idx_Lo);
                            else
                            {
                                processStatus = false;
                            }
                        }
                        else
                        {
                                //For Fall Time
                                for (long ix = stIndex; ix < spIndex; ix++)
                                {
                                    val = m_CCLine.Signal.GetSafeData(ix);

                                    // On a falling edge the high crossing comes first, and the low
                                    // crossing is only looked for on later samples.
                                    if (IsHiFound == false)
                                    {
                                        if (val <= m_HighRef_RF)
                                        {
                                            if (val == m_HighRef_RF)
                                                idx_Hi = ix;
                                            else
                                            {
                                                if (ix > 0)
                                                {
                                                    long prevIx = ix - 1;
                                                    double prevVal = m_CCLine.Signal.GetSafeData(prevIx);
                                                    // The same interpolation as the rise case, with the
                                                    // signal decreasing. For example, prevVal = 0.9 and val
                                                    // = 0.5 against a high ref of 0.8 gives intp = 0.25.
                                                    double intp = (m_HighRef_RF - prevVal) / (val - prevVal);
                                                    // Here both prevVal - ref and val - prevVal are
                                                    // negative, so a valid crossing still yields a
                                                    // fraction between 0 and 1.
                                                    if (double.IsInfinity(intp) == false && intp > 0 && intp < 1)
                                                    { 
                                                        idx_Hi = prevIx + (intp * (ix - prevIx));
                                                    }
                                                    else
                                                    {
                                                        idx_Hi = ix;
                                                    }

                                                }
                                                else
                                                {
                                                    idx_Hi = ix;
                                                }
                                            }
                                            IsHiFound = true;
                                        }
                                    }
                                    else if (IsLoFound == false)
                                    {
                                        if (val <= m_LowRef_RF)
                                        {
                                            if (val == m_LowRef_RF)
                                                idx_Lo = ix;
                                            else
                                            {
                                                if (ix > 0)
                                                {
                                                    long prevIx = ix - 1;
                                                    double prevVal = m_CCLine.Signal.GetSafeData(prevIx);

                                                    double intp = (m_LowRef_RF - prevVal) / (val - prevVal);
                                                    if (double.IsInfinity(intp) == false && intp > 0 && intp < 1)
                                                    {
                                                        idx_Lo = prevIx + (intp * (ix - prevIx));
                                                    }
                                                    else
                                                    {
                                                        idx_Lo = ix;
                                                    }
                                                }
                                                else
                                                {
                                                    idx_Lo = ix;
                                                }
                                            }
                                            IsLoFound = true;
                                            // The first sample at or below the low reference
                                            // completes the edge, so the scan ends here.
                                            break;
                                        }
                                    }
                                }

                                if (IsLoFound == true && IsHiFound == true)
                                {
                                    // The subtraction is reversed because the low crossing comes
                                    // later on a falling edge, which keeps the fall time positive.
                                    // For example, idx_Hi = 20.25 and idx_Lo = 23.5 give 3.25.
                                    measValue = (idx_Lo - idx_Hi);
                                }
                                else
                                {
                                    processStatus = false;
                                }
                        }

                    }
                }
                else
                {
                    processStatus = false;
                } 
            }
            catch(System.Exception ex)
            {
                // The exception is logged here, and the call reports failure with measValue at 0.
                processStatus = false;
                measValue = 0;
                HostRef.WriteToDebugLogger(DebugModeType.STATUSLOGERR_1, "ElectricalTest : MeasureRiseAndFallTime() -> ", ex);
            }
            // False covers an invalid window, an ambiguous start level, a missing crossing and any
            // caught exception. In those cases measValue is 0, and IsRiseTime may hold a direction
            // that was never measured.
            return processStatus;
        }
        #endregion
    }
}
