/*
 * Holds the settings for one displayed trace as settable properties with no logic, implementing
 * IDisplaySeries for chart display code.
 */
using AppFrameWork;
using System.Drawing;

namespace EvsaDex
{
    public class DisplaySeries : IDisplaySeries
    {
        public int ChannelNumber { get; set; }
        public string Name { get; set; }
        public Color DisplayColor { get; set; }
        public string YAxisLabelStyleFormat { get; set; }
        /// <summary>
        /// May be null, which leaves the series with no channel assigned.
        /// </summary>
        public LSADC_Channel? Channel { get; set; }
        public string ChartAreaName { get; set; }
        public Color ChartAreaBackColor { get; set; }
    }
}
