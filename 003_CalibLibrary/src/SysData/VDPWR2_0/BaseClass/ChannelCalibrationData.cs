using System;
using System.Collections.Generic;
using System.Text;
using CalibLibrary.DecoderBaseClass.Model;

namespace CalibLibrary.SysData.VDPWR2_0.BaseClass
{
    /// <summary>
    /// Represents a channel in the data processing system.
    /// </summary>
    public class ChannelCalibrationData : ChannelBaseClass
    {
        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        public VDPWR2_BaseBoardChannels Channel { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public ChannelType Type { get; set; }

        /// <summary>
        /// Channel Calibratin Data and Decoder
        /// </summary>
        /// <remarks>
        /// Represents a channel in the data processing system.
        /// </remarks>
        public ChannelCalibrationData()
        {
            // NONE marks a channel that hasn't been assigned yet.
            Channel = VDPWR2_BaseBoardChannels.NONE;
            // This replaces the list the base constructor already created, so a new instance
            // always starts with an empty list and never null.
            CalData = new List<CalDataModel>();
        }

    }
}
