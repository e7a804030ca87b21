/*
 * Holds one calibration point as an ADC count with a slope and an offset. Offset has a private
 * setter, so only the constructor fixes it; ToString gives, e.g., ADCCnt:100 SlopeVal:0.5
 * Offset:2.
 */
namespace CalibLibrary.DecoderBaseClass.Model
{
    public class ChannelElement
    {
        public int ADCCount { get; set; } = 0;
        public double SlopeVal { get; set; } = 0;
        public double Offset { get; private set; } = 0;

        public ChannelElement(int adcCount = 0, double slopeVal = 0, double offset = 0)
        {
            this.ADCCount = adcCount;
            this.SlopeVal = slopeVal;
            this.Offset = offset;
        }

        public override string ToString()
        {
            return $"ADCCnt:{ADCCount} SlopeVal:{SlopeVal} Offset:{Offset}";
        }
    }
}
