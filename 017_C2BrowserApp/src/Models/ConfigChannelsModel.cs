/*
 * Records which of five channels are selected and a sampling ratio kept as text; every flag starts
 * false and the ratio starts empty.
 */
using System.Web;

namespace C2BrowserApp.Models
{
    public class ConfigChannelsModel
    {
        public bool ISCheckedVbus;
        public bool IsCheckedCc1;
        public bool IsCheckedCc2;
        public bool IsCheckedDPlus;
        public bool IsCheckedDMinus;
        public string samplingRatio;
        public ConfigChannelsModel()
        {
            ISCheckedVbus = false;
            IsCheckedCc1 = false;
            IsCheckedCc2 = false;
            IsCheckedDPlus = false;
            IsCheckedDMinus = false;
            samplingRatio = "";
        }
    }
}
