namespace C2BrowserApp.Models
{
    using System.Collections.Generic;

    using PelvoTec.DataPoints;

    /// <summary>
    /// Trace points 
    /// </summary>
    public class PlotData
    {
        /// <summary>
        /// list of channelpoints
        /// </summary>
        public Dictionary<int, List<BasePoint>> ChannelPoints;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotData"/> class.
        /// </summary>
        public PlotData()
        {
            // Keyed by channel number. It starts empty, so lookups never hit a null dictionary.
            ChannelPoints = new Dictionary<int, List<BasePoint>>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotData"/> class.
        /// </summary>
        /// <param name="channelPoints">List of channel points</param>
        public PlotData(Dictionary<int, List<BasePoint>> channelPoints)
        {
            // The dictionary reference is kept as given, not copied, and may be null.
            this.ChannelPoints = channelPoints;
        }
    }
}
