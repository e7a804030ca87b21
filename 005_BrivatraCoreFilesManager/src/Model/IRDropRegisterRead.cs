/*
 * Holds one channel's reading. FileHelper writes it as one CSV row in its own order: PresCur comes
 * right after ChannelName, and FRAMADC after DiffData.
 */
namespace Brivatra.Core.FilesManager.Model
{
    public class IRDropRegisterRead
    {
        public string ChannelName { get; set; }
        public double ADCData { get; set; }
        public double ActualData { get; set; }
        public double FRAMADC { get; set; }
        public double MultiActualData { get; set; }
        public double DiffData { get; set; }
        public double Deviation { get; set; }
        public double PresCur { get; set; }
        public IRDropRegisterRead()
        {

        }
    }
}
