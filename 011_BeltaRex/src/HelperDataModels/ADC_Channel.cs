/*
 * Holds eight unsigned channel values, created zero-filled with each instance.
 */
namespace BeltaRex.HelperDataModels
{
    public class ADC_Channel
    {
        public uint[] ChannelValues { get; set; }
        public ADC_Channel()
        {
            ChannelValues = new uint[8];
        }
    }
}
