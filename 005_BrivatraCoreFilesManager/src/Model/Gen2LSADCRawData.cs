/*
 * Holds six values that FileHelper writes after the row number, in this field order, as one CSV
 * row.
 */
namespace Brivatra.Core.FilesManager.Model
{
    public class Gen2LSADCRawData
    {
        public int ChannelIndex;
        public long TimeInTicks;
        public int ByteCnt;
        public long TimeDiff;
        public long TicksPer100Sample;
        public int SamplePerMilliSec;
        public Gen2LSADCRawData()
        {

        }
    }
}
