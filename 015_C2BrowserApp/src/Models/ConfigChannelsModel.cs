/*
 * Holds which capture channels are selected, one flag per signal line, plus a sampling ratio kept
 * as text; the constructor starts every channel unselected with an empty ratio.
 */
namespace C2BrowserApp.Models
{
#pragma warning disable CS1591

    public class ConfigChannelsModel
    {
        public bool ISCheckedVbus;
        public bool IsCheckedCc1;
        public bool IsCheckedCc2;
        public bool IsCheckedDPlus;
        public bool IsCheckedDMinus;
        public bool IsCheckedVbusSense;
        /// <summary>
        /// Stored as a string and not parsed here; empty until something sets it.
        /// </summary>
        public string samplingRatio;
        public ConfigChannelsModel()
        {
            ISCheckedVbus = false;
            IsCheckedCc1 = false;
            IsCheckedCc2 = false;
            IsCheckedDPlus=false;
            IsCheckedDMinus=false;
            IsCheckedVbusSense= false;
            samplingRatio= "";
        }

    }
#pragma warning restore CS1591
}
