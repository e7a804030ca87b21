using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace PowerApp
{
    /// <summary>
    /// One line of a graph legend. Changes are not notified: callers replace the item to show a change.
    /// </summary>
    public class LegentItem
    {
        public string Description { get; set; }
        /// <summary>#RRGGBB or #AARRGGBB.</summary>
        public string LineColor { get; set; }
        public bool IsCheck { get; set; }
    }

    /// <summary>
    /// One PDO line of a port's PDO list box (bound by the item templates: isChecked, isVisible).
    /// </summary>
    [Serializable]
    public class listBoxItem
    {
        public string Description { get; set; }
        public bool isChecked { get; set; }
        public Visibility isVisible { get; set; }
    }

    /// <summary>
    /// Camera found by the FLIR discovery, as listed in the device list; Tag holds its CameraDeviceInfo.
    /// </summary>
    public class DiscoveryItem
    {
        public string DiscoveryName { get; set; }
        public string DiscoveryIP { get; set; }
        public string DiscoveryWifi { get; set; }
        public string DiscoveryStreaming { get; set; }
        public string DiscoverySerial { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>
    /// One sink-capability step of the PDO/PPS report table.
    /// </summary>
    public class rptSinkData
    {
        public string SinkCap { get; set; }
        public string Voltage { get; set; }
        public string Current { get; set; }
        public string Power { get; set; }
    }

    /// <summary>
    /// Base of a plotted focus area: a named item of one equipment with its graph line and colours.
    /// </summary>
    public abstract class FocusItemBase : INotifyPropertyChanged
    {
        private Brush m_PanelColour = Brushes.Red;
        protected FocusItemBase(string title, int id) { Title = title; ID = id; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); }
        public string Title { get; set; }
        public int ID { get; set; }
        /// <summary>Name of the graph line: the title and the equipment id, e.g. "Spot 1 3".</summary>
        public string GraphDescription { get { return Title + " " + ID.ToString(); } }
        public System.Drawing.Color ElleZaColour { get; set; }
        public Brush PanelColour { get { return m_PanelColour; } set { m_PanelColour = value; OnPropertyChanged("PanelColour"); } }
    }
}

namespace PowerApp
{
    /// <summary>
    /// A measured point of the thermal image (hot spot, cold spot or a user point) and its latest temperature.
    /// </summary>
    public class FLIRFocusPoint : FocusItemBase
    {
        public FLIRFocusPoint(string title, int id) : base(title, id) { }
        public double Temperature { get; set; }
        public System.Drawing.Point CurrentFocusPoint { get; set; }
        public bool bShow { get; set; } = true;
        /// <summary>When set, the streaming loop moves the point to the image centre once and clears the flag.</summary>
        public bool bPrepareToRecentre { get; set; }
    }
}

namespace PowerApp
{
    /// <summary>
    /// A rectangle of the video stream read by OCR. Position and size are percentages of the frame;
    /// UpdateCanvas turns them into pixels of the overlay for the current stream size.
    /// </summary>
    public class StreamFocusSection : FocusItemBase
    {
        private double m_X, m_Y, m_Width = 10, m_Height = 10, m_CanvasHeight, m_CanvasWidth;
        private readonly List<double> m_History = new List<double>();

        public StreamFocusSection(string title, int id) : base(title, id) { }

        public double XPercentage { get { return m_X; } set { m_X = value; Refresh(); } }
        public double YPercentage { get { return m_Y; } set { m_Y = value; Refresh(); } }
        public double WidthPercentage { get { return m_Width; } set { m_Width = value; Refresh(); } }
        public double HeightPercentage { get { return m_Height; } set { m_Height = value; Refresh(); } }
        public bool bEditSelected { get; set; }
        public double RecordedValue { get; set; }

        public double CanvasLeft { get { return m_CanvasWidth * m_X / 100; } }
        public double CanvasTop { get { return m_CanvasHeight * m_Y / 100; } }
        public double CanvasWidth { get { return m_CanvasWidth * m_Width / 100; } }
        public double CanvasHeight { get { return m_CanvasHeight * m_Height / 100; } }

        public void UpdateCanvas(double height, double width)
        {
            m_CanvasHeight = height;
            m_CanvasWidth = width;
            Refresh();
        }

        private void Refresh()
        {
            OnPropertyChanged("CanvasLeft"); OnPropertyChanged("CanvasTop"); OnPropertyChanged("CanvasWidth"); OnPropertyChanged("CanvasHeight");
        }

        /// <summary>
        /// Filters sporadic OCR readings. The last recordedCount accepted readings are kept; once the
        /// reading has reached lowThreshold and while it is below highThreshold, a reading that differs
        /// from the previous accepted one by more than threshold is taken as a misread and the previous
        /// value is returned instead.
        /// </summary>
        public double GetApproriateValue(double value, double threshold, double recordedCount, double lowThreshold, double highThreshold)
        {
            if (m_History.Count > 0)
            {
                double last = m_History[m_History.Count - 1];
                if (last >= lowThreshold && last < highThreshold && Math.Abs(value - last) > threshold)
                    return last;
            }
            m_History.Add(value);
            while (m_History.Count > recordedCount)
                m_History.RemoveAt(0);
            return value;
        }
    }
}
