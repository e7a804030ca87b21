/*
 * Calibration record for one eLoad/PPS module: the module and data type both start as NONE, and
 * the inherited CalData starts empty.
 */
using System;
using System.Collections.Generic;
using CalibLibrary;

namespace BeltaRex.SysData
{
    public class EloadPPSCalibrationData : ChannelBaseClass
    {
        public eLOAD_PPS_MODULE Channel { get; set; }
        public BeltaRexDataType Type { get; set; }
        public EloadPPSCalibrationData()
        {
            Type = SysData.BeltaRexDataType.NONE;
            Channel = eLOAD_PPS_MODULE.NONE;
            CalData = new System.Collections.SortedList();
        }
    }
}
