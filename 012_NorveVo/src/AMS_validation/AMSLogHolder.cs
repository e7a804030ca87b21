using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;

namespace NorveVo.AMS_validation
{
    /// <summary>
    /// Locations the AMS validation writes its logs to.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Test case log folder (no trailing backslash): the AppData folder under the data root.
        /// </summary>
        public static string TCLogPath => FWAppObj.FWHost.AppDataFolder + "AppData";
    }

    /// <summary>
    /// The messages the AMS log rows are timed from.
    /// </summary>
    public class AMSLogHolder
    {
        public AMSLogCategory objLogCatPC = new AMSLogCategory();

        public AMSLogHolder(List<PDMessage> msgList)
        {
            objLogCatPC.msg = msgList.Select(m => new AMSLogMessage { MsgStartTimestamp_usec = m.dStartTime * 1e6, dStopTime = m.dStopTime * 1e6 }).ToList();
        }
    }

    public class AMSLogCategory
    {
        public List<AMSLogMessage> msg = new List<AMSLogMessage>();
    }

    /// <summary>
    /// Start and stop of one message in microseconds.
    /// </summary>
    public class AMSLogMessage
    {
        public double MsgStartTimestamp_usec;
        public double dStopTime;
    }
}
