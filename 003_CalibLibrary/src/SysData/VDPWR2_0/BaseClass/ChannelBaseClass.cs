using System;
using System.Collections.Generic;
using System.Linq;
using CalibLibrary.Helper;
using CalibLibrary.DecoderBaseClass.Model;

namespace CalibLibrary.SysData.VDPWR2_0.BaseClass
{
    /// <summary>
    /// Base class for channels, containing common properties and methods for calibration data handling.
    /// </summary>
    public class ChannelBaseClass
    {
        /// <summary>
        /// List of calibration data for the channel.
        /// Each entry contains a calibration key (e.g., voltage, temperature) and corresponding ADC count and slope/offset.
        /// </summary>
        public List<CalDataModel> CalData { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelBaseClass"/> class.
        /// </summary>
        public ChannelBaseClass()
        {
            CalData = new List<CalDataModel>();
        }

        /// <summary>
        /// Adds the cal data.
        /// </summary>
        public bool AddCalData(ChannelElement value, double key)
        {
            if (value == null)
            {
                HelperModule.Debug("AddCalData: ChannelElement value cannot be null");
                return false;
            }

            // Whether the point is a duplicate depends on how CalDataModel defines equality; if
            // Contains finds it, nothing is added and false is returned.
            CalDataModel data = new CalDataModel(key, value);
            if (!CalData.Contains(data))
            {
                CalData.Add(data);
                // The list is re-sorted by key after every insertion, so the first and last
                // entries are always the smallest and largest keys.
                SortCalData();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the cal data.
        /// </summary>
        public bool AddCalData(double key, double adcCount)
        {
            // The ADC count is truncated to an int, so 12.9 is stored as 12, and slope and offset
            // start at zero until SlopCalculation runs.
            CalDataModel data = new CalDataModel(key, new ChannelElement((int)adcCount,0,0));
            if (!CalData.Contains(data))
            {
                CalData.Add(data);
                SortCalData();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the data.
        /// </summary>
        public bool RemoveData(double key)
        {
            if (CalData != null)
            {
                // Find returns null when no key matches, and Remove(null) then does nothing, yet
                // the method still returns true.
                CalData.Remove(CalData.Find(p => p.Key == key));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        public bool UpdateData(double key, ChannelElement value)
        {
            if (CalData != null)
            {
                // Keys are matched with exact double equality, so the key passed in must be the
                // same value that was stored.
                CalDataModel item = CalData.Find(p => p.Key == key);
                if (item == null)
                {
                    return false;
                }
                item.Value = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the minimum value pair.
        /// </summary>
        public bool GetMinValuePair(out int adcCount, out double resValue)
        {
            bool result = true;
            if (CalData.Count >= 1)
            {
                resValue = CalData[0].Key;
                adcCount = CalData[0].Value.ADCCount;
            }
            else
            {
                adcCount = 0;
                resValue = 0;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Gets the maximum value pair.
        /// </summary>
        public bool GetMaxValuePair(out int adcCount, out double resValue)
        {
            bool result = true;
            if (CalData.Count >= 1)
            {
                resValue = CalData[CalData.Count - 1].Key;
                adcCount = CalData[CalData.Count - 1].Value.ADCCount;
            }
            else
            {
                adcCount = 0;
                resValue = 0;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Gets the mid value pair.
        /// </summary>
        public bool GetMidValuePair( out int adcCount, out double resValue)
        {
            bool result = true;
            if (CalData.Count >= 1)
            {
                // Integer division picks the upper middle entry: a count of 4 gives index 2, and a
                // count of 5 also gives index 2.
                int midval = CalData.Count / 2;
                resValue = CalData[midval].Key;
                adcCount = CalData[midval].Value.ADCCount;
            }
            else
            {
                adcCount = 0;
                resValue = 0;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Gets the value index.
        /// </summary>
        public double GetValueIndex(int index)
        {
            return CalData[index].Value.ADCCount;
        }

        /// <summary>
        /// Slops the calculation.
        /// </summary>
        public bool SlopCalculation()
        {
            bool result = false;
            try
            {
                if (CalData == null || CalData.Count == 0)
                {
                    HelperModule.Debug("SlopCalculation: No calibration data available");
                    return false;
                }

                double slope = 0;
                double offset = 0;
                // Each point gets the slope of the segment to its next point, and an offset chosen
                // so the line passes through that point.
                for (int i = 0; i < CalData.Count - 1; i++)
                {
                    int x1 = CalData[i].Value.ADCCount;
                    double y1 = CalData[i].Key;
                    int x2 = CalData[i + 1].Value.ADCCount;
                    double y2 = CalData[i + 1].Key;
                    int xDiff = x2 - x1;
                    double yDiff = y2 - y1;
                    // When two neighbouring points share an ADC count, the previous segment's
                    // slope is reused, or 0 for the first segment, so there is no division by
                    // zero.
                    if (xDiff != 0)
                    {
                        slope = yDiff / xDiff;
                    }
                    double key = CalData[i].Key;
                    offset = key - (x1 * slope);
                    ChannelElement value = new ChannelElement(x1, slope, offset);
                    UpdateData(key, value);
                }

                // Handle the last element's slope and offset
                if (CalData.Count >= 2)
                {
                    int lastIndex = CalData.Count - 1;
                    int prevIndex = lastIndex - 1;
                    double prevSlope = CalData[prevIndex].Value.SlopeVal;
                    int x = CalData[lastIndex].Value.ADCCount;
                    double key = CalData[lastIndex].Key;
                    double off = key - (x * prevSlope);
                    ChannelElement data = new ChannelElement(x, prevSlope, off);
                    UpdateData(CalData[lastIndex].Key, data);
                }

                result = true;
            }
            catch (Exception ex)
            {
                HelperModule.Debug("SlopCalculation", ex);
            }
            return result;
        }

        /// <summary>
        /// Decodes a raw ADC sample using UintF2-specific calibration data (Name/Slope/Offset).
        /// </summary>
        /// <param name="sample">The raw ADC sample to decode.</param>
        /// <returns>The decoded double value using uintf2-specific math.</returns>
        public double DecodeADC(int sample)
        {
            if (CalData == null || CalData.Count == 0)
            {
                HelperModule.Debug("DecodeADC: No calibration data available");
                return double.NaN;
            }

            try
            {
                // Find the best matching calibration point
                ChannelElement bestCalibrationPoint = FindBestCalibrationPoint(sample);
                
                // Apply linear transformation: result = (sample * slope + offset) / 1000
                return ApplyLinearTransformation(sample, bestCalibrationPoint);
            }
            catch (Exception ex)
            {
                HelperModule.Debug("DecodeADC", ex);
                return double.NaN;
            }
        }

        /// <summary>
        /// Finds the best calibration point for the given sample.
        /// </summary>
        private ChannelElement FindBestCalibrationPoint(int sample)
        {
            // Below 20 points a linear scan is used; at 20 or more a binary search on ADC count is
            // used.
            if (CalData.Count < 20) // Use linear search for small datasets
            {
                return FindClosestCalibrationPointLinear(sample);
            }
            else // Use optimized search for larger datasets
            {
                return FindCalibrationPointBinarySearch(sample);
            }
        }

        /// <summary>
        /// Finds the closest calibration point using linear search (for small datasets).
        /// </summary>
        private ChannelElement FindClosestCalibrationPointLinear(int sample)
        {
            ChannelElement bestPoint = CalData[0].Value;
            int minDifference = Math.Abs(sample - bestPoint.ADCCount);

            // The loop stops before the last index, so the last calibration point is never chosen
            // as the nearest match by this scan.
            for (int i = 1; i < CalData.Count-1; i++)
            {
                int difference = Math.Abs(sample - CalData[i].Value.ADCCount);
                if (difference < minDifference)
                {
                    bestPoint = CalData[i].Value;
                    minDifference = difference;
                }
            }

            return bestPoint;
        }

        /// <summary>
        /// Finds the calibration point using binary search (for larger datasets).
        /// </summary>
        private ChannelElement FindCalibrationPointBinarySearch(int sample)
        {
            int left = 0;
            int right = CalData.Count - 1;
            int mid = 0;

            // Binary search for ADCCount == sample
            while (left <= right)
            {
                // Computing mid this way keeps left + right from overflowing.
                mid = left + (right - left) / 2;
                int midADC = CalData[mid].Value.ADCCount;

                if (midADC == sample)
                {
                    return CalData[mid].Value; // Exact match
                }
                else if (midADC < sample)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }

            // If no exact match, return the closest one
            return GetBestCalibrationPointFromSearch(sample, mid, left, right);
        }

        /// <summary>
        /// Gets the best calibration point from binary search results.
        /// </summary>
        private ChannelElement GetBestCalibrationPointFromSearch(int sample, int mid, int left, int right)
        {
            // Compare with nearby points to find the closest
            int candidate1 = Math.Max(0, Math.Min(mid, CalData.Count - 1));
            int candidate2 = Math.Max(0, Math.Min(mid + 1, CalData.Count - 1));

            if (candidate1 == candidate2)
            {
                return CalData[candidate1].Value;
            }

            int diff1 = Math.Abs(sample - CalData[candidate1].Value.ADCCount);
            int diff2 = Math.Abs(sample - CalData[candidate2].Value.ADCCount);

            // On a tie, the lower of the two candidates is chosen.
            return diff1 <= diff2 ? CalData[candidate1].Value : CalData[candidate2].Value;
        }

        /// <summary>
        /// Applies linear transformation using the calibration point.
        /// </summary>
        private double ApplyLinearTransformation(int sample, ChannelElement calibrationPoint)
        {
            // uintf2-specific decode: Name = (ADCCount * Slope) + Offset
            // Then divide by 1000 for uintf2
            return (sample * calibrationPoint.SlopeVal + calibrationPoint.Offset) / 1000.0;
        }

        /// <summary>
        /// Sorts the calibration data by key in ascending order.
        /// </summary>
        public void SortCalData()
        {
            // Sort by Key (Name) in ascending order for better binary search performance
            CalData.Sort((x, y) => x.Key.CompareTo(y.Key));
        }
    }


}
