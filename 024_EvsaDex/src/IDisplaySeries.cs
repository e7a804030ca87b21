/*
 * Contract for one displayed channel: its number, name, colours, chart area name and Y label
 * format string, plus a Channel value that may be null.
 */
using AppFrameWork;
using EvsaDex.ChartAreas;
using EvsaDex.ChartSeries;
 
namespace EvsaDex
{
    public interface IDisplaySeries
    {
        int ChannelNumber { get; set; }
        string Name { get; set; }
        System.Drawing.Color DisplayColor { get; set; }
        System.Drawing.Color ChartAreaBackColor { get; set; }
        string YAxisLabelStyleFormat { get; set; }
        LSADC_Channel? Channel { get; set; }
        string ChartAreaName { get; set; }
    }
}
