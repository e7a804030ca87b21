/*
 * Series base that keeps the BaseChartArea object it belongs to, next to the Series.ChartArea name
 * that subclasses set.
 */
using System.Windows.Forms.DataVisualization.Charting;
using EvsaDex.ChartAreas;

namespace EvsaDex.ChartSeries 
{
    public class BaseChannel : Series
    {
        public BaseChartArea CurrentChartArea { get; set; }
        public BaseChannel(BaseChartArea ca)
        {
           CurrentChartArea = ca;
        }
    }
}
