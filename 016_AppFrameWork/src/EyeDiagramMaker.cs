using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// One unit interval of the eye: the sample index where the bit starts and where the next bit starts.
    /// </summary>
    public class EyeUI
    {
        public double StartIndex;
        public double StopIndex;
        public EyeUI(double startIndex, double stopIndex)
        {
            StartIndex = startIndex;
            StopIndex = stopIndex;
        }
    }

    /// <summary>
    /// Folds a signal into unit intervals (x in UI, 0 at the bit start; y in volts), checks every
    /// folded point against the mask regions and draws the eye with the masks.
    /// </summary>
    public class EyeDiagramMaker
    {
        private readonly ISignal m_Signal;
        private readonly double m_AvgBitInterval;
        private readonly double m_StartIndex;
        private readonly double m_StopIndex;
        private readonly double m_MinHysVoltage;
        private readonly double m_MaxHysVoltage;
        private readonly double m_MaskMinVoltage;
        private readonly double m_MaskMaxVoltage;
        private readonly SortedDictionary<int, List<EyeDiagramMaskVertex>> m_MaskRegions = new SortedDictionary<int, List<EyeDiagramMaskVertex>>();
        private readonly List<PointF> m_EyePoints = new List<PointF>();
        private readonly List<PointF> m_ViolationPoints = new List<PointF>();

        public EyeDiagramVoltageLevelData VoltageLevels { get; private set; } = new EyeDiagramVoltageLevelData();

        /// <summary>True when at least one folded sample lies inside a mask region.</summary>
        public bool IsMaskViolated { get { return m_ViolationPoints.Count > 0; } }

        public int MaskViolationCount { get { return m_ViolationPoints.Count; } }

        public EyeDiagramMaker(ISignal signal, double avgBitInterval, double startIndex, double stopIndex, double minHysVoltage, double maxHysVoltage, double maskMinVoltage, double maskMaxVoltage)
        {
            m_Signal = signal;
            m_AvgBitInterval = avgBitInterval;
            m_StartIndex = startIndex;
            m_StopIndex = stopIndex;
            m_MinHysVoltage = minHysVoltage;
            m_MaxHysVoltage = maxHysVoltage;
            m_MaskMinVoltage = maskMinVoltage;
            m_MaskMaxVoltage = maskMaxVoltage;
        }

        /// <summary>Adds a corner (x in UI, y in volts) to mask region 'region'; corners are taken in order.</summary>
        public void AddMaskRegionVertexData(int region, double xCoordinate, double yCoordinate)
        {
            if (!m_MaskRegions.ContainsKey(region))
                m_MaskRegions[region] = new List<EyeDiagramMaskVertex>();
            m_MaskRegions[region].Add(new EyeDiagramMaskVertex(xCoordinate, yCoordinate));
        }

        /// <summary>
        /// Folds 'numberOfUI' bit intervals from the start of each UI of the list onto one eye
        /// (samples outside the message's start/stop are skipped) and tests each point against the masks.
        /// </summary>
        public void PlotEyeDiagram(List<EyeUI> eyeUIList, double bitInterval, int numberOfUI)
        {
            m_EyePoints.Clear();
            m_ViolationPoints.Clear();
            VoltageLevels = new EyeDiagramVoltageLevelData();
            if (m_Signal == null || eyeUIList == null || bitInterval <= 0)
                return;
            foreach (EyeUI ui in eyeUIList)
            {
                long first = (long)Math.Ceiling(ui.StartIndex);
                long last = (long)Math.Floor(ui.StartIndex + bitInterval * numberOfUI);
                for (long i = first; i <= last; i++)
                {
                    if (i < m_StartIndex || (m_StopIndex > m_StartIndex && i > m_StopIndex))
                        continue;
                    double volt = m_Signal.GetSafeData(i);
                    double x = (i - ui.StartIndex) / bitInterval;
                    PointF pt = new PointF((float)x, (float)volt);
                    m_EyePoints.Add(pt);
                    if (volt > VoltageLevels.m_SignalMaxVoltage) { VoltageLevels.m_SignalMaxVoltage = volt; VoltageLevels.m_SignalMaxVoltageIndex = (int)i; }
                    if (volt < VoltageLevels.m_SignalMinVoltage) { VoltageLevels.m_SignalMinVoltage = volt; VoltageLevels.m_SignalMinVoltageIndex = (int)i; }
                    if (m_MaskRegions.Values.Any(poly => IsInsidePolygon(poly, x, volt)))
                        m_ViolationPoints.Add(pt);
                }
            }
        }

        /// <summary>Ray casting test: an odd number of polygon edges crossed to the right means inside.</summary>
        private static bool IsInsidePolygon(List<EyeDiagramMaskVertex> poly, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                double xi = poly[i].XCoordinate, yi = poly[i].YCoordinate, xj = poly[j].XCoordinate, yj = poly[j].YCoordinate;
                if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>Draws the mask regions and the folded points (violations in red) on a bitmap.</summary>
        public Bitmap DrawEyeDiagramBitMap(int height, int width)
        {
            if (height <= 0 || width <= 0)
                return null;
            const double xMin = -0.25, xMax = 1.25;
            double top = Math.Max(m_MaskMaxVoltage, m_MaxHysVoltage);
            double bottom = Math.Min(m_MaskMinVoltage, m_MinHysVoltage);
            double margin = (top - bottom) * 0.2;
            double yMin = bottom - margin, yMax = top + margin;
            Func<double, float> px = x => (float)((x - xMin) / (xMax - xMin) * (width - 1));
            Func<double, float> py = y => (float)((yMax - y) / (yMax - yMin) * (height - 1));

            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Brush maskBrush = new SolidBrush(Color.FromArgb(120, Color.Gray)))
            {
                g.Clear(Color.Black);
                foreach (List<EyeDiagramMaskVertex> poly in m_MaskRegions.Values)
                {
                    if (poly.Count < 3)
                        continue;
                    PointF[] pts = poly.Select(v => new PointF(px(v.XCoordinate), py(v.YCoordinate))).ToArray();
                    g.FillPolygon(maskBrush, pts);
                    g.DrawPolygon(Pens.LightGray, pts);
                }
                foreach (PointF p in m_EyePoints)
                    g.FillRectangle(Brushes.Yellow, px(p.X), py(p.Y), 1, 1);
                foreach (PointF p in m_ViolationPoints)
                    g.FillRectangle(Brushes.Red, px(p.X) - 1, py(p.Y) - 1, 3, 3);
                g.DrawLine(Pens.DimGray, px(0), 0, px(0), height);
                g.DrawLine(Pens.DimGray, px(1), 0, px(1), height);
            }
            return bmp;
        }
    }
}
