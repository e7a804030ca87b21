/*
 * Calibration record for a FunctionVBUSEnum channel. Type and Channel start at their zero-valued
 * None/NONE entries, and the inherited CalData list starts empty, ready for points.
 */
using CalibLibrary.SysData.VDPWR2_0.BaseClass;
using CalibLibrary.SysData.VDPWR2_0.BaseClass;
using System;
using System.Collections.Generic;

namespace CalibLibrary.DecoderBaseClass
{
    public class FunctionalVBUSData : ChannelBaseClass
    {
        public FunctionVBUSEnum Channel { get; set; }
        public ChannelType Type { get; set; }

        public FunctionalVBUSData()
        {
            Type = ChannelType.None;
            Channel = FunctionVBUSEnum.NONE;
            CalData = new List<Model.CalDataModel>();
        }
    }
}
