/*
 * Static flags shared process-wide; DataStore drops all incoming live data while IsLiveUpdate is
 * false.
 */
namespace EvsaDex
{
    public static class PlotHelper
    {
        public static bool IsLiveUpdate = false;

        public static bool IsMsgsCollapseAll = true;
    }
}
