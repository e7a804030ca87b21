/*
 * Adds a Series extension that empties its point collection.
 */
using System.Windows.Forms.DataVisualization.Charting;

namespace EvsaDex.Extensions
{
    internal static class ChartExtension
    {
        public static void ClearPoints(this Series sender)
        {
            // Points are removed from the end while updates are suspended, so the chart is not
            // redrawn after each removal; Clear then runs after updates resume.
            sender.Points.SuspendUpdates();
            while (sender.Points.Count > 0) sender.Points.RemoveAt(sender.Points.Count - 1);
            sender.Points.ResumeUpdates();
            sender.Points.Clear();
        }
    }
}
