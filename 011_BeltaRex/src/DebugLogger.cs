using AppFrameWork;

namespace BeltaRex
{
    /// <summary>Kind of a driver log line.</summary>
    public enum DebugType
    {
        DEBUG,
        STATUS,
        Exception
    }

    /// <summary>
    /// Driver log: each line goes to the host's debug log, tagged with its DebugType and followed
    /// by the detail object (usually an exception) when one is given.
    /// </summary>
    public class DebugLogger
    {
        public void WriteToDebugLogger(DebugType type, string message, object detail = null)
        {
            FWAppObj.FWHost?.WriteToDebugLogger(DebugModeType.DEBUG, type + " : " + message + (detail == null ? "" : " " + detail));
        }
    }
}
