/*
 * Calibration record for one LSADC_Channel, starting with an empty CalData list. Channel is set to
 * NONE (26) because default(LSADC_Channel) would be PORTA_VBUS_CURRENT.
 */
using CalibLibrary.SysData.VDPWR2_0.BaseClass;
using CalibLibrary.SysData.VDPWR2_0.BaseClass;
using System;
using System.Collections.Generic;

namespace CalibLibrary.DecoderBaseClass
{
    public class C2EPRChannelCalibrationData : ChannelBaseClass
    {
        public LSADC_Channel Channel { get; set; }
        public ChannelType Type { get; set; }

        public C2EPRChannelCalibrationData()
        {
            Channel = LSADC_Channel.NONE;
            CalData = new List<Model.CalDataModel>();
        }
    }
}
