/*
 * Calibration record for one channel: the channel and data type both start as NONE, and the
 * constructor gives the inherited CalData an empty SortedList.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace BeltaRex.SysData
{
    /// <summary>
    /// Class to hold the Channel Cal Data
    /// </summary>
    public class ChannelCalibrationData : ChannelBaseClass
    {
         public LSADC_Channel Channel { get; set; }
         public BeltaRexDataType   Type { get; set; }
         public ChannelCalibrationData()
         {
             Type = SysData.BeltaRexDataType.NONE;
             Channel = LSADC_Channel.NONE;
             // CalData is declared in ChannelBaseClass; creating it here means a new record never
             // has a null list.
             CalData = new System.Collections.SortedList();
         }
    }
}
