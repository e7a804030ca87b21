using System.Collections.Generic;

namespace PelvoTec
{
    /// <summary>
    /// Plot settings shared by the data store: live update of packets and the trace file version.
    /// </summary>
    public static class PlotHelper
    {
        public static bool IsLiveUpdate = true;

        /// <summary>
        /// Version written into each saved trace; a trace with a lower version is refused on load.
        /// </summary>
        public static uint BRIVATRATraceFileVersion = 1;

        /// <summary>
        /// Software version that can load a trace of an older version.
        /// </summary>
        public static Dictionary<uint, string> SWTraceFileVersionCompatibility = new Dictionary<uint, string>();

        /// <summary>
        /// Fills SWTraceFileVersionCompatibility. This build writes version 1 and knows no older trace version, so the table stays empty.
        /// </summary>
        public static void UpdateTraceFileCompatibility()
        {
        }
    }
}
