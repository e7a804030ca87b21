/*
 * Calibration record for one functional VBUS channel: the channel and data type start as NONE, and
 * the constructor gives the inherited CalData an empty SortedList.
 */
using System;
using System.Collections.Generic;
using CalibLibrary;

namespace BeltaRex.SysData
{
    /// <summary>
    /// Class to hold the Channel Cal Data
    /// </summary>
    public class FunctionalVBUSData : ChannelBaseClass
    {
        public FunctionVBUSEnum Channel { get; set; }
        public BeltaRexDataType Type { get; set; }
        public FunctionalVBUSData()
        {
            Type = BeltaRexDataType.NONE;
            Channel = FunctionVBUSEnum.NONE;
            CalData = new System.Collections.SortedList();
        }
    }
}
