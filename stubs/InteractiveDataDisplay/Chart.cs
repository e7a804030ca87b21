// Stands in for InteractiveDataDisplay.WPF (chart and line graph controls): a plain content control and a polyline.
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace InteractiveDataDisplay.WPF
{
    public class Chart : ContentControl
    {
        public object BottomTitle { get; set; }
        public object LeftTitle { get; set; }
        public bool IsAutoFitEnabled { get; set; }
        public bool IsHorizontalNavigationEnabled { get; set; }
        public bool IsVerticalNavigationEnabled { get; set; }
        public double PlotOriginX { get; set; }
        public double PlotOriginY { get; set; }
        public double PlotWidth { get; set; }
        public double PlotHeight { get; set; }
    }

    public class PlotBase : ContentControl { }

    public class LineGraph : PlotBase
    {
        private readonly Polyline m_Line = new Polyline();
        public LineGraph() { Content = m_Line; }
        public Brush Stroke { get => m_Line.Stroke; set => m_Line.Stroke = value; }
        public double StrokeThickness { get => m_Line.StrokeThickness; set => m_Line.StrokeThickness = value; }
        public string Description { get; set; }
        public PointCollection Points { get => m_Line.Points; set => m_Line.Points = value; }
        public void Plot(IEnumerable x, IEnumerable y)
        {
            var xs = x.Cast<object>().Select(System.Convert.ToDouble);
            var ys = y.Cast<object>().Select(System.Convert.ToDouble);
            Points = new PointCollection(xs.Zip(ys, (a, b) => new Point(a, b)));
        }
    }
}
