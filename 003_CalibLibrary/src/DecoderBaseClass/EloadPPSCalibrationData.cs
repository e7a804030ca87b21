/*
 * Calibration record for one eLOAD_PPS_MODULE. Type and Channel start at their zero-valued
 * None/NONE entries, and the inherited CalData starts as an empty list of points.
 */
using CalibLibrary.SysData.VDPWR2_0.BaseClass;
using CalibLibrary.SysData.VDPWR2_0.BaseClass;
using System;
using System.Collections.Generic;

namespace CalibLibrary.DecoderBaseClass
{
    public class EloadPPSCalibrationData : ChannelBaseClass
    {
        public eLOAD_PPS_MODULE Channel { get; set; }
        public ChannelType Type { get; set; }

        public EloadPPSCalibrationData() 
        {
            Type = ChannelType.None;
            Channel = eLOAD_PPS_MODULE.NONE;

            CalData = new List<Model.CalDataModel>();
        }

    }
}
