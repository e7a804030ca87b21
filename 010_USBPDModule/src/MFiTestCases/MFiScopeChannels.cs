using System.Collections.Generic;
using AppFrameWork;

namespace USB_PDModule.MFiTestCases
{
    /// <summary>
    /// The MFi tests read the scaled VBUS voltage and load current under their scope channel names;
    /// the real-time data holds them on the port A VBUS voltage and current channels.
    /// </summary>
    static class MFiScopeChannels
    {
        static int Channel(ScopeChannel channel)
        {
            if (channel == ScopeChannel.SCALED_ILOAD)
                return (int)LSADC_Channel.PORTA_VBUS_CURRENT;
            if (channel == ScopeChannel.SCALED_VBUS)
                return (int)LSADC_Channel.PORTA_VBUS_VOLTAGE;
            return (int)channel;
        }

        public static double GetAverageValue(this GRLRTDataManager rtData, ScopeChannel channel, double startTime, double timeIntervalInSeconds, out double minValue, out double maxValue, bool bWithAbs = true)
        {
            return rtData.GetAverageValue(Channel(channel), startTime, timeIntervalInSeconds, out minValue, out maxValue, bWithAbs);
        }

        public static double GetClockTimeForVOltageValue(this GRLRTDataManager rtData, ScopeChannel channel, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            return rtData.GetClockTimeForVOltageValue(Channel(channel), startTime, timeIntervalInSeconds, thresholdValue, isRisingEdge);
        }

        public static List<double> GetSamples(this GRLRTDataManager rtData, ScopeChannel channel, double startTime, double timeIntervalInSeconds, out double dActualStartTimeInSec, out double dActualStopTimeInSec)
        {
            return rtData.GetSamples(Channel(channel), startTime, timeIntervalInSeconds, out dActualStartTimeInSec, out dActualStopTimeInSec);
        }
    }
}
