namespace BeltaRex.SysData
{
    /// <summary>
    /// Class Which holds the ADC count and the Slopevalue.
    /// </summary>
    public class ChannelElement
    {
        public int ADCCount = 0;
        public double SlopeVal = 0;

        /// <summary>
        /// Both values default to zero; ToString shows e.g. "ADCCnt:120 SlopeVal:0.5".
        /// </summary>
        public ChannelElement(int adcCount = 0, double slopeVal = 0)
        {
            ADCCount = adcCount;
            SlopeVal = slopeVal;
        }
        public override string ToString()
        {
            return string.Format("ADCCnt:{0} SlopeVal:{1}", ADCCount, SlopeVal);
        }

    }
}
