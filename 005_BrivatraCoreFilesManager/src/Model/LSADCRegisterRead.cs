/*
 * Holds one channel's sample lists plus summary values. FileHelper writes one row per ADCData
 * entry, pairs each entry with ActualData at the same index, and repeats the summary values on
 * every row.
 */
using System.Collections.Generic;

namespace Brivatra.Core.FilesManager.Model
{
    public class LSADCRegisterRead
    {
        public string ChannelName { get; set; }
        public List<double> ADCData { get; set; }
        public List<double> ActualData { get; set; }
        public double SingleADCAverage { get; set; }
        public double SingleActualData { get; set; }
        public double SingleMinADC { get; set; }
        public double SingleMaxADC { get; set; }
        public double DiffADC { get; set; }
        public double MultiActualData { get; set; }
        public double DiffData { get; set; }
        public double Deviation { get; set; }

        public LSADCRegisterRead()
        {
            // Both lists start empty, not null, so a new object yields no rows instead of failing.
            ADCData = new List<double>();
            ActualData = new List<double>();
        }
    }
}
