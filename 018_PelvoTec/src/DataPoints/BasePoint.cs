using System;

namespace PelvoTec.DataPoints
{
    /// <summary>
    /// One plot point: time in seconds and the converted value.
    /// </summary>
    [Serializable]
    public class BasePoint
    {
        public double TimeStampInSeconds { get; set; }
        public double Value { get; set; }

        public BasePoint(double timeStampInSeconds, double value)
        {
            TimeStampInSeconds = timeStampInSeconds;
            Value = value;
        }
    }
}
