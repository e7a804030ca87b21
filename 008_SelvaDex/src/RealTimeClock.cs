namespace SelvaDex
{
    /// <summary>
    /// Model to Request/exchange Time and Date
    /// </summary>
    public class RealTimeClock
    {
        /// <summary>
        /// Seconds
        /// </summary>
        public int Seconds { get; set; }
        /// <summary>
        /// Minutes
        /// </summary>
        public int Minutes { get; set; }
        /// <summary>
        /// Hours
        /// </summary>
        public int Hours { get; set; }
        /// <summary>
        /// Day
        /// </summary>
        public Days Day { get; set; }
        /// <summary>
        /// Date
        /// </summary>
        public int Date { get; set; }
        /// <summary>
        /// Month
        /// </summary>
        public int Month { get; set; }
        /// <summary>
        /// Year
        /// </summary>
        public int Year { get; set; }
    }
}
