/*
 * A vertical chart line annotation that also carries an X location and one BasePoint per integer
 * channel. Callers store a point for a channel and read it back later, and storing again for the
 * same channel replaces the earlier point.
 */
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using FensaVio;
using EvsaDex.DataPoints;

namespace EvsaDex.Markers
{
    public class BaseMarker : VerticalLineAnnotation
    {
        public MarkerType MarkerType { get; set; }
        public Dictionary<int, BasePoint> MarkerYValues { get; }

        public double XLocation { get; set; }

        public BaseMarker()
        {
            MarkerType = MarkerType.None;
            MarkerYValues = new Dictionary<int, BasePoint>();
        }

        /// <summary>
        /// A repeated call for a channel overwrites the stored point instead of throwing, as
        /// Dictionary.Add alone would.
        /// </summary>
        public void AddYAxisValueForChannel(int channel, BasePoint point)
        {
            if (MarkerYValues.ContainsKey(channel))
            {
                MarkerYValues[channel] = point;
            }
            else
            {
                MarkerYValues.Add(channel, point);
            }
        }

        /// <summary>
        /// Returns null for a channel that has no stored point, so callers must check the result.
        /// </summary>
        public BasePoint GetYAxisValueForChannel(int channel)
        {
            BasePoint point = null;
            if (MarkerYValues.ContainsKey(channel))
            {
                return MarkerYValues[channel];
            }
            return point;
        }
    }

}
