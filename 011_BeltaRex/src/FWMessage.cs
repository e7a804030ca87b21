using System.Collections.Generic;
using SelvaDex;

namespace BeltaRex
{
    /// <summary>Status bits 3-5 of a firmware message's first byte.</summary>
    public enum FwMsgStatus
    {
        Valid,
        Status1,
        Status2,
        Status3,
        Status4,
        Status5,
        Status6,
        Status7
    }

    /// <summary>
    /// One PD message as the tester firmware reports it (decoded by FWReader): SOP, status,
    /// 16-bit header, payload data objects and the start/stop timestamps.
    /// </summary>
    public class FWMessage
    {
        public bool IsTesterMsg = false;
        public SOP_TYPE sopType;
        public FwMsgStatus MsgStatus = FwMsgStatus.Valid;
        public uint Header = 0;
        public List<uint> PayloadList = new List<uint>();
        public double dStartTime = 0;
        public double dStopTime = 0;
        public string strStartTime = "";
        public string strStopTime = "";
        public uint firmTimeValStart = 0;
        public uint firmTimeValStop = 0;
    }
}
