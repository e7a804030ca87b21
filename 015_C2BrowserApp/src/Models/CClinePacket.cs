namespace C2BrowserApp.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using AppFrameWork;
    using AppFrameWork.RealTimeDataModule;

    /// <summary>
    /// Report Packet Info
    /// </summary>
    public class CClinePacket
    {

        /// <summary>
        /// Gets or sets Index
        /// </summary>
        public int Index;

        /// <summary>
        /// Gets or sets StartTime
        /// </summary>
        public double StartTime;

        /// <summary>
        /// Gets or sets StopTime
        /// </summary>
        public double StopTime;

        /// <summary>
        /// Gets or sets channel
        /// </summary>
        public int Channel;

        /// <summary>
        /// Gets or sets isTesterPkt
        /// </summary>
        public bool? IsTesterPkt;

        /// <summary>
        /// Gets or sets PktType
        /// </summary>
        public string PktType;

        /// <summary>
        /// Gets or sets Description
        /// </summary>
        public string Description;

        /// <summary>
        /// Gets or sets SOPType
        /// </summary>
        public string SOPType;

        /// <summary>
        /// Gets or sets XaxisLocation
        /// </summary>
        public double XaxisLocation;

        /// <summary>
        /// Gets or sets header payloads
        /// Header_Payload[0]=adjacent_ser_no
        /// Header_Payload[1]=num_of_data_objects
        /// Header_Payload[2]=command_type
        /// Header_Payload[3]=crc
        /// </summary>
        public List<string> Header_Payload;

        /// <summary>
        /// Gets or sets PowerRole
        /// </summary>
        public string PowerRole;

        /// <summary>
        /// Gets or sets DataRole
        /// </summary>
        public string DataRole;

        /// <summary>
        /// Gets or sets DPDesc
        /// </summary>
        public string DpDesc;


        public long prevPckTimeDiff;

        public long nextPckTimeDiff;

        /// <summary>
        /// Initializes a new instance of the <see cref="CClinePacket"/> class.
        /// </summary>
        public CClinePacket()
        {
            // The parameterless form gives empty strings and an empty payload list. PowerRole and
            // DataRole remain null.
            this.Index = 0;
            this.StartTime = 0;
            this.StopTime = 0;
            this.Channel = 0;
            this.IsTesterPkt = false;
            this.PktType = "";
            this.Description = "";
            this.SOPType = "";
            this.XaxisLocation = 0;
            this.Header_Payload = new List<string>();
            this.DpDesc = "";
            this.prevPckTimeDiff = 0;
            this.nextPckTimeDiff = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CClinePacket"/> class.
        /// </summary>
        /// <param name="pktfullData">CClinePktData object</param>
        public CClinePacket(CClinePktData pktfullData)
        {
            // A null source logs and returns, leaving every field at its type default. Strings and
            // Header_Payload are null, IsTesterPkt is null rather than false, and times are 0.
            if (pktfullData == null)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GlobalLog, " CClinePacket null ");
                return;
            }

            this.Index = pktfullData.Index;
            // Tick counts are converted to time through RTDataManager, so FWAppObj.FWHost must be
            // set first.
            this.StartTime =FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.StartTick);
            this.StopTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktfullData.StopTick);
            this.Channel = pktfullData.Channel;
            this.IsTesterPkt = pktfullData.IsTesterPkt;
            this.PktType = pktfullData.PktType;
            this.Description = pktfullData.Description;
            this.SOPType = pktfullData.SOPType;
            // The list is shared with the source packet, not copied. Changes on either side show
            // on both.
            this.Header_Payload = pktfullData.Header_Payload;
            // Always 0 here. The position is not taken from the packet.
            this.XaxisLocation = 0;
            this.DataRole = pktfullData.DataRole;
            this.PowerRole = pktfullData.PowerRole;
            // DpDesc carries the raw DP aux data.
            this.DpDesc = pktfullData.DPAuxRawData;
            this.prevPckTimeDiff = pktfullData.PrevPacketTimeDiff;
            this.nextPckTimeDiff = pktfullData.NextPacketTimeDiff; 
        }
    }
}
