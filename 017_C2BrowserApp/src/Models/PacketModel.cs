/*
 * Turns a captured CC-line packet record into a flat object and bundles plotted points per
 * channel. CClinePacket copies the record field by field. Its start and stop ticks are converted
 * to time through RTDataManager.GetTimeForTicks, and its x-axis location is always set to 0.
 * PlotData maps a channel number to its list of points.
 */
using System;
using System.Collections.Generic;
using System.Web;
using AppFrameWork;
using PelvoTec.DataPoints;
using SelvaDex;

namespace C2BrowserApp.Models
{
    /// <summary>
    /// CC Line Packet Model
    /// </summary>
    public class CClinePacket
    {
        public int Channel;
        public string Description;
        public List<string> Header_Payload;
        public int Index;
        public bool? IsTesterPkt;
        public string PktType;
        public string SOPType;
        public double StartTime;
        public double StopTime;
        public double XaxisLocation;
        public string PowerRole;
        public string DataRole;
        public string DpDesc;
        public long prevPckTimeDiff;
        public long nextPckTimeDiff;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CClinePacket()
        {
            // Numbers, strings and the payload list start at zero or empty; DataRole and PowerRole
            // are not set here and stay null.
            Index = 0;
            StartTime = 0;
            StopTime = 0;
            Channel = 0;
            IsTesterPkt = false;
            PktType = "";
            Description = "";
            SOPType = "";
            XaxisLocation = 0;
            Header_Payload = new List<string>();
            DpDesc = "";
            prevPckTimeDiff = 0;
            nextPckTimeDiff = 0;
        }

        /// <summary>
        /// Initiate the packet data
        /// </summary>
        /// <param name="pktfullData"></param>
        public CClinePacket(CClinePktData pktfullData)
        {
            // On null input only a debug line is written, so every field keeps its type default:
            // the strings, Header_Payload and IsTesterPkt are null, unlike with the parameterless
            // constructor.
            if (pktfullData == null)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HostDebug, " CClinePacket null ");
            }
            else
            {

                Index = pktfullData.Index;
                // FWAppObj.FWHost.RTDataManager must be ready before any packet is converted,
                // because both times depend on it.
                StartTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.StartTick);
                StopTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.StopTick);
                Channel = pktfullData.Channel;
                IsTesterPkt = pktfullData.IsTesterPkt;
                PktType = pktfullData.PktType;
                Description = pktfullData.Description;
                SOPType = pktfullData.SOPType;
                // Assigns the same list instance, so later changes to the source record's payload
                // show here too.
                Header_Payload = pktfullData.Header_Payload;
                XaxisLocation = 0;
                DataRole = pktfullData.DataRole;
                PowerRole = pktfullData.PowerRole;
                DpDesc = pktfullData.DPAuxRawData;
                prevPckTimeDiff = pktfullData.PrevPacketTimeDiff;
                nextPckTimeDiff = pktfullData.NextPacketTimeDiff;
            }
        }
    }

    public class PlotData
    {
        public Dictionary<int, List<BasePoint>> ChannelPoints;

        public PlotData()
        {
            ChannelPoints = new Dictionary<int, List<BasePoint>>();
        }

        /// <summary>
        /// Keeps the caller's dictionary itself; a null argument leaves ChannelPoints null.
        /// </summary>
        public PlotData(Dictionary<int, List<BasePoint>> channelPoints)
        {
            ChannelPoints = channelPoints;
        }
    }
}
